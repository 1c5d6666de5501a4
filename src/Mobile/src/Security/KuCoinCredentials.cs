namespace TalroNia.Mobile;

/// <summary>KuCoin Futures account credentials.</summary>
public sealed class KuCoinCredentials
{
    /// <summary>API key.</summary>
    public string Key { get; init; } = string.Empty;
    /// <summary>API secret.</summary>
    public string Secret { get; init; } = string.Empty;
    /// <summary>API passphrase.</summary>
    public string Passphrase { get; init; } = string.Empty;
    /// <summary>Key-version metadata; API version 2 uses this value.</summary>
    public string KeyVersion { get; init; } = "2";

    /// <summary>True when all required fields are present.</summary>
    public bool IsComplete =>
        !string.IsNullOrWhiteSpace(Key)
        && !string.IsNullOrWhiteSpace(Secret)
        && !string.IsNullOrWhiteSpace(Passphrase);
}

/// <summary>KuCoin broker partner credentials.</summary>
public sealed class BrokerCredentials
{
    /// <summary>Partner identifier.</summary>
    public string Partner { get; init; } = string.Empty;
    /// <summary>Partner key.</summary>
    public string Key { get; init; } = string.Empty;
    /// <summary>Display/source name.</summary>
    public string Name { get; init; } = "BELTERIA BOT TERMUX API";

    /// <summary>True when all required fields are present.</summary>
    public bool IsComplete => !string.IsNullOrWhiteSpace(Partner) && !string.IsNullOrWhiteSpace(Key);
}

/// <summary>Local configuration.</summary>
public sealed class KuCoinConfiguration
{
    /// <summary>Standard Futures credentials.</summary>
    public KuCoinCredentials Standard { get; init; } = new();
    /// <summary>Lead Futures credentials.</summary>
    public KuCoinCredentials Lead { get; init; } = new();
    /// <summary>Broker credentials.</summary>
    public BrokerCredentials Broker { get; init; } = new();
    /// <summary>Refresh interval in seconds.</summary>
    public int RefreshSeconds { get; init; } = DashboardService.DefaultRefreshSeconds;
    /// <summary>Refresh only when Wi-Fi is available.</summary>
    public bool WifiOnly { get; init; }

    /// <summary>True when at least one complete route exists.</summary>
    public bool IsComplete => Standard.IsComplete || Lead.IsComplete;
}
