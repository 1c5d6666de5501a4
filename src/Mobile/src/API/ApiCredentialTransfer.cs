/*
 * Turns one or two API credential routes into a short-lived, password-protected text code, and
 * turns such a code back into the routes. Create checks the package and password. It derives a
 * 32-byte AES key from the password and a random salt with PBKDF2-SHA256, then encrypts the
 * package's JSON with AES-GCM under fixed associated data. It wraps salt, nonce, ciphertext, tag,
 * expiry and iteration count in a JSON envelope, Base64-encodes it and puts Prefix in front. Open
 * reverses each step and reports every refusal as InvalidDataException. Both methods zero the key
 * and plaintext buffers once they are done with them.
 */
using System.Security.Cryptography;
using System.Text;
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
    /// <summary>
    /// Create clamps any requested lifetime into 30..300 seconds: a request of 10 becomes 30, and
    /// 600 becomes 300.
    /// </summary>
    public const int DefaultLifetimeSeconds = 180;

    private const int CurrentVersion = 1;
    private const int SaltSize = 16;
    private const int NonceSize = 12;
    private const int TagSize = 16;
    private const int KeySize = 32;
    /// <summary>
    /// This value is written into each envelope, and Open derives the key with the envelope's count
    /// rather than this constant.
    /// </summary>
    private const int Pbkdf2Iterations = 310000;
    private const int MaximumLifetimeSeconds = 300;
    private const int MinimumLifetimeSeconds = 30;
    /// <summary>
    /// This limit is compared against the whole code, prefix included, before anything is decoded.
    /// </summary>
    private const int MaximumEncodedLength = 8192;
    /// <summary>
    /// The limit covers all four string fields of both routes, including a route that is not
    /// complete.
    /// </summary>
    private const int MaximumFieldLength = 256;
    /// <summary>
    /// Create and Open must use the same bytes here, or GCM authentication fails for every existing
    /// code.
    /// </summary>
    private const string AssociatedData = "TALRONIA-API-TRANSFER";

    private static readonly JsonSerializerOptions JsonOptions = MakeJsonOptions();

    private static JsonSerializerOptions MakeJsonOptions() => new();

    /// <summary>Encrypts the package with the password into a code that expires after the lifetime.</summary>
    public static string Create(ApiCredentialTransferPackage package, string password, int lifetimeSeconds = DefaultLifetimeSeconds)
    {
        // One complete route is enough. The other route may stay empty and is still serialized
        // into the payload.
        if (!package.HasAnyRoute)
            throw new ArgumentException("The transfer holds no complete API route.");
        if (password.Length is < MinimumPasswordLength or > MaximumPasswordLength)
            throw new ArgumentException($"The password must have {MinimumPasswordLength} to {MaximumPasswordLength} characters.");
        ApiCredentialTransferRoute[] routes = [package.Standard, package.Lead];
        // A 300-character Lead secret is rejected even when only Standard is complete.
        if (routes.SelectMany(r => new[] { r.Key, r.Secret, r.Passphrase, r.KeyVersion }).Any(f => f.Length > MaximumFieldLength))
            throw new ArgumentException($"An API field is longer than {MaximumFieldLength} characters.");

        // A fresh salt and nonce on each call mean the same package and password never produce the
        // same code twice.
        var salt = RandomNumberGenerator.GetBytes(SaltSize);
        var nonce = RandomNumberGenerator.GetBytes(NonceSize);
        var tag = new byte[TagSize];
        var key = Rfc2898DeriveBytes.Pbkdf2(password, salt, Pbkdf2Iterations, HashAlgorithmName.SHA256, KeySize);
        var plaintext = JsonSerializer.SerializeToUtf8Bytes(package, JsonOptions);
        // GCM output is as long as its input; the 16-byte tag is produced separately.
        var cipherText = new byte[plaintext.Length];
        try
        {
            using var aes = new AesGcm(key, TagSize);
            aes.Encrypt(nonce, plaintext, cipherText, tag, Encoding.UTF8.GetBytes(AssociatedData));
        }
        finally { CryptographicOperations.ZeroMemory(key); CryptographicOperations.ZeroMemory(plaintext); }

        var envelope = new TransferEnvelope
        {
            Version = CurrentVersion,
            ExpiresAtUnixSeconds = DateTimeOffset.UtcNow.AddSeconds(Math.Clamp(lifetimeSeconds, MinimumLifetimeSeconds, MaximumLifetimeSeconds)).ToUnixTimeSeconds(),
            Iterations = Pbkdf2Iterations,
            Salt = Convert.ToBase64String(salt),
            Nonce = Convert.ToBase64String(nonce),
            CipherText = Convert.ToBase64String(cipherText),
            Tag = Convert.ToBase64String(tag)
        };
        // The layers are: envelope JSON, then UTF-8 bytes, then Base64, then Prefix in front.
        return Prefix + Convert.ToBase64String(JsonSerializer.SerializeToUtf8Bytes(envelope, JsonOptions));
    }

    /// <summary>Decrypts a code made by <see cref="Create"/>; throws InvalidDataException saying why it is refused.</summary>
    public static ApiCredentialTransferPackage Open(string code, string password)
    {
        if (!code.StartsWith(Prefix, StringComparison.Ordinal))
            throw new InvalidDataException("This is not an API transfer code.");
        if (code.Length > MaximumEncodedLength)
            throw new InvalidDataException("The transfer code is too long.");

        TransferEnvelope envelope;
        byte[] salt, nonce, cipherText, tag;
        try
        {
            // A JSON literal null becomes FormatException, so it is reported as a damaged code
            // rather than a null reference.
            envelope = JsonSerializer.Deserialize<TransferEnvelope>(Convert.FromBase64String(code[Prefix.Length..]), JsonOptions) ?? throw new FormatException();
            (salt, nonce, cipherText, tag) = (Convert.FromBase64String(envelope.Salt), Convert.FromBase64String(envelope.Nonce),
                Convert.FromBase64String(envelope.CipherText), Convert.FromBase64String(envelope.Tag));
        }
        catch (Exception x) when (x is FormatException or JsonException or ArgumentNullException)
        {
            // The original exception is dropped, so callers see only this message.
            throw new InvalidDataException("The transfer code is damaged.");
        }
        // Version and expiry are checked before the costly key derivation, so refused codes do no
        // PBKDF2 work.
        if (envelope.Version != CurrentVersion)
            throw new InvalidDataException("The transfer code was made by another version.");
        // The comparison is strict: a code expiring at 1000 still opens at second 1000 and is
        // refused from 1001.
        if (DateTimeOffset.UtcNow.ToUnixTimeSeconds() > envelope.ExpiresAtUnixSeconds)
            throw new InvalidDataException("The transfer code has expired.");

        byte[]? key = null, plaintext = null;
        try
        {
            key = Rfc2898DeriveBytes.Pbkdf2(password, salt, envelope.Iterations, HashAlgorithmName.SHA256, KeySize);
            plaintext = new byte[cipherText.Length];
            using var aes = new AesGcm(key, TagSize);
            // A wrong password, any altered byte or different associated data makes the tag check
            // throw CryptographicException. All of these map to the same message, so callers
            // cannot tell them apart.
            aes.Decrypt(nonce, cipherText, tag, plaintext, Encoding.UTF8.GetBytes(AssociatedData));
            return JsonSerializer.Deserialize<ApiCredentialTransferPackage>(plaintext, JsonOptions)!;
        }
        catch (Exception x) when (x is CryptographicException or ArgumentException or JsonException)
        {
            throw new InvalidDataException("The password is wrong or the transfer code is damaged.");
        }
        finally { CryptographicOperations.ZeroMemory(key); CryptographicOperations.ZeroMemory(plaintext); }
    }

    /// <summary>
    /// Single-letter JSON names keep the encoded code short, and Open reads every field back.
    /// </summary>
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
