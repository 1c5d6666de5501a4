using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TalroNia.Security;

/// <summary>KuCoin credentials for one Futures account profile.</summary>
public sealed class ApiCredentialTransferRoute
{
    /// <summary>KuCoin API key.</summary>
    [JsonPropertyName("k")] public string Key { get; set; } = string.Empty;

    /// <summary>KuCoin API secret.</summary>
    [JsonPropertyName("s")] public string Secret { get; set; } = string.Empty;

    /// <summary>KuCoin API passphrase.</summary>
    [JsonPropertyName("p")] public string Passphrase { get; set; } = string.Empty;

    /// <summary>KuCoin key-version metadata.</summary>
    [JsonPropertyName("v")] public string KeyVersion { get; set; } = "2";

    /// <summary>Indicates that all required fields are present.</summary>
    [JsonIgnore]
    public bool IsComplete =>
        !string.IsNullOrWhiteSpace(Key)
        && !string.IsNullOrWhiteSpace(Secret)
        && !string.IsNullOrWhiteSpace(Passphrase);
}

/// <summary>Multi-account transfer payload.</summary>
public sealed class ApiCredentialTransferPackage
{
    /// <summary>Standard Futures credentials.</summary>
    [JsonPropertyName("s")] public ApiCredentialTransferRoute Standard { get; set; } = new();

    /// <summary>Lead Futures credentials.</summary>
    [JsonPropertyName("l")] public ApiCredentialTransferRoute Lead { get; set; } = new();

    /// <summary>Indicates that at least one route is present.</summary>
    [JsonIgnore]
    public bool HasAnyRoute => Standard.IsComplete || Lead.IsComplete;
}

/// <summary>
/// Encrypted temporary API transfer.
/// </summary>
public static partial class ApiCredentialTransfer
{
    public const string Prefix = "BOVOQR1:";
    public const int MinimumPasswordLength = 12;
    public const int MaximumPasswordLength = 128;
    public const int DefaultLifetimeSeconds = 180;

    private const int CurrentVersion = 1;
    private const int SaltSize = 16;
    private const int NonceSize = 12;
    private const int TagSize = 16;
    private const int KeySize = 32;
    private const int Pbkdf2Iterations = 310000;
    private const int MaximumLifetimeSeconds = 300;
    private const int MinimumLifetimeSeconds = 30;
    private const int MaximumEncodedLength = 8192;
    private const int MaximumFieldLength = 256;
    private const string AssociatedData = "TALRONIA-API-TRANSFER";

    private static readonly JsonSerializerOptions JsonOptions = MakeJsonOptions();

    private static JsonSerializerOptions MakeJsonOptions() => new();

    private sealed class TransferEnvelope
    {
        [JsonPropertyName("v")] public int Version { get; set; }
        [JsonPropertyName("e")] public long ExpiresAtUnixSeconds { get; set; }
        [JsonPropertyName("i")] public int Iterations { get; set; }
        [JsonPropertyName("s")] public string Salt { get; set; } = string.Empty;
        [JsonPropertyName("n")] public string Nonce { get; set; } = string.Empty;
        [JsonPropertyName("c")] public string CipherText { get; set; } = string.Empty;
        [JsonPropertyName("t")] public string Tag { get; set; } = string.Empty;
    }
}
