/*
 * Checks that a package survives Create and Open unchanged, and that Open refuses a wrong
 * password, an expired code and text without the prefix. Create must also refuse a short password
 * and a package with no complete route. The expired case is built by decoding the code's body
 * after the prefix as base64 JSON, moving its "e" field into the past, and re-encoding it.
 */
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using TalroNia.Security;

namespace TalroNia.Mobile.Tests;

public sealed class ApiCredentialTransferTests
{
    private const string Password = "correct horse battery";

    /// <summary>
    /// Lead sets KeyVersion while Standard leaves it at its default, so the round trip must carry
    /// that field through as well.
    /// </summary>
    private static ApiCredentialTransferPackage Package() => new()
    {
        Standard = new() { Key = "std-key", Secret = "std-secret", Passphrase = "std-pass" },
        Lead = new() { Key = "lead-key", Secret = "lead-secret", Passphrase = "lead-pass", KeyVersion = "3" }
    };

    [Fact]
    public void PackageWithBothRoutesComesBackEqual()
    {
        var code = ApiCredentialTransfer.Create(Package(), Password);

        Assert.StartsWith(ApiCredentialTransfer.Prefix, code);
        // Serializing both sides compares the packages field by field, which reference equality
        // would not.
        Assert.Equal(JsonSerializer.Serialize(Package()), JsonSerializer.Serialize(ApiCredentialTransfer.Open(code, Password)));
    }

    [Fact]
    public void WrongPasswordExpiredCodeAndForeignTextAreRefused()
    {
        var code = ApiCredentialTransfer.Create(Package(), Password);
        var envelope = JsonNode.Parse(Convert.FromBase64String(code[ApiCredentialTransfer.Prefix.Length..]))!;
        // The "e" field holds Unix seconds, and one second before now is already past expiry.
        envelope["e"] = DateTimeOffset.UtcNow.AddSeconds(-1).ToUnixTimeSeconds();
        var expired = ApiCredentialTransfer.Prefix + Convert.ToBase64String(Encoding.UTF8.GetBytes(envelope.ToJsonString()));

        Assert.Contains("password is wrong", Assert.Throws<InvalidDataException>(() => ApiCredentialTransfer.Open(code, Password + "!")).Message);
        Assert.Contains("expired", Assert.Throws<InvalidDataException>(() => ApiCredentialTransfer.Open(expired, Password)).Message);
        // Dropping the first character breaks the prefix, so the text is refused before any
        // decryption.
        Assert.Contains("not an API transfer code", Assert.Throws<InvalidDataException>(() => ApiCredentialTransfer.Open(code[1..], Password)).Message);
    }

    [Fact]
    public void ShortPasswordAndPackageWithoutCompleteRouteAreRefused()
    {
        // The password is one character below the minimum length.
        Assert.Contains("password", Assert.Throws<ArgumentException>(() => ApiCredentialTransfer.Create(Package(), new string('x', ApiCredentialTransfer.MinimumPasswordLength - 1))).Message);
        // Standard lacks a passphrase and Lead is left default, so neither route is complete.
        var incomplete = new ApiCredentialTransferPackage { Standard = new() { Key = "std-key", Secret = "std-secret" } };
        Assert.Contains("no complete API route", Assert.Throws<ArgumentException>(() => ApiCredentialTransfer.Create(incomplete, Password)).Message);
    }
}
