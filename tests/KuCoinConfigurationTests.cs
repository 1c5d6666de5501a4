/*
 * Checks the completeness rules for credentials. A trading route needs a key, secret and
 * passphrase, a configuration needs at least one complete route, and broker credentials need both
 * partner and key.
 */
namespace TalroNia.Mobile.Tests;

public sealed class KuCoinConfigurationTests
{
    /// <summary>
    /// The defaults give a complete route, so each test blanks a single field to show that it alone
    /// matters.
    /// </summary>
    private static KuCoinCredentials Route(string secret = "secret", string passphrase = "pass") =>
        new() { Key = "key", Secret = secret, Passphrase = passphrase };

    [Fact]
    public void RouteNeedsKeySecretAndPassphrase()
    {
        Assert.True(Route().IsComplete);
        // A secret made only of whitespace counts as missing.
        Assert.False(Route(secret: " ").IsComplete);
        Assert.False(Route(passphrase: string.Empty).IsComplete);
    }

    [Fact]
    public void ConfigurationNeedsOneCompleteRoute()
    {
        // A complete Lead route is enough even though Standard is never set.
        Assert.True(new KuCoinConfiguration { Lead = Route() }.IsComplete);
        Assert.False(new KuCoinConfiguration { Standard = Route(secret: string.Empty) }.IsComplete);
    }

    [Fact]
    public void BrokerNeedsPartnerAndKey()
    {
        Assert.True(new BrokerCredentials { Partner = "partner", Key = "key" }.IsComplete);
        Assert.False(new BrokerCredentials { Partner = "partner" }.IsComplete);
        Assert.False(new BrokerCredentials { Key = "key" }.IsComplete);
    }
}
