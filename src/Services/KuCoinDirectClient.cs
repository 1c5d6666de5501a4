/*
 * A client for two KuCoin HTTP hosts, futures and broker, with its shared settings and state. It
 * keeps page sizes and test-order paths as constants, along with cache lifetimes and semaphores.
 * It also holds in-memory caches for contract specs, broker overview, lead business and analytics;
 * each cache has a load time, and some also have a credential fingerprint. The constructor builds
 * the two HTTP clients, the semaphores, the JSON options and both dictionaries; Dispose later
 * releases the clients and two of the semaphores.
 */
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using System.IO;
using Microsoft.Maui.Storage;

namespace TalroNia.Mobile;

public sealed class KuCoinDirectClient : IDisposable
{
    private static readonly TimeSpan OverviewCacheTtl = TimeSpan.FromMinutes(3);

    private const int BrokerReferralPageSize = 200;

    private const int BrokerTradePageSize = 10;

    private const int BrokerFundingPageSize = 100;

    /// <summary>
    /// This value is also used as the slot count of brokerHttpThrottle, so at most five callers can
    /// hold a broker slot at the same time.
    /// </summary>
    private const int BrokerFundingRequestConcurrency = 5;

    private const string DirectTestOrderPath = "/api/v1/orders/test";

    private const string CopyTradeTestOrderPath = "/api/v1/copy-trade/futures/orders/test";

    private static readonly TimeSpan FalseDownThrottle = TimeSpan.FromSeconds(120);

    private static readonly TimeSpan MarkPriceCacheTtl = TimeSpan.FromSeconds(5);

    private static readonly TimeSpan ContractMetadataTtl = TimeSpan.FromHours(12);
    /// <summary>
    /// The cache files sit in the app's private data directory, which comes from MAUI FileSystem.
    /// Because these are expression-bodied properties, the path is rebuilt on every access.
    /// </summary>
    private static string CachePath => Path.Combine(FileSystem.AppDataDirectory, "kucoin-direct-cache.json");
    private static string LegacyCachePath => Path.Combine(FileSystem.AppDataDirectory, "kucoin-analytics-cache.json");

    private readonly HttpClient DirectHttp;

    private readonly HttpClient BrokerHttp;

    private readonly SemaphoreSlim throttle;

    private readonly SemaphoreSlim copyConfirmThrottle;

    private readonly SemaphoreSlim brokerHttpThrottle;

    private readonly JsonSerializerOptions JsonOptions;

    private Dictionary<string, ContractSpec> contractCache;

    private DateTime contractCacheLoadedUtc;

    private DateTime falseDownUntilUtc;

    private long falseDownUntilTicksUtc;

    private BrokerBusinessModel? brokerOverviewCache;

    private DateTime brokerOverviewLoadedUtc;

    private string? brokerOverviewCredentialFingerprint;

    private const int BrokerOverviewCachePersistenceVersion = 100;

    private const int BrokerTransactionPageSize = 20;

    private const int BrokerSettlementPageSize = 5;

    private static readonly TimeSpan BrokerOverviewMemoryTtl;

    private readonly SemaphoreSlim businessCacheLock;

    private readonly Dictionary<string, CachedAnalytics> analyticsCacheByKey;

    private LeadBusinessModel? leadBusinessCache;

    private DateTime leadBusinessLoadedUtc;

    private string? leadBusinessFingerprint;

    private const int LeadTradePageSize = 90;

    private const int LeadAccountPageSize = 25;

    private const int DefaultTradeLookbackDays = 100;

    private static readonly TimeSpan LeadBusinessCacheTtl;

    private AnalyticsOverviewModel? analyticsOverviewCache;

    private DateTime analyticsOverviewLoadedUtc;

    private string? analyticsOverviewFingerprint;

    /// <summary>
    /// These are immutable value records with positional members, so two instances with equal
    /// fields compare as equal.
    /// </summary>
    private sealed record ContractSpec(string ExchangeSymbol, string DisplaySymbol, decimal Multiplier);

    private sealed record FillRecord(string Id, string Symbol, string Side, string Liquidity, decimal Value, decimal Fee, DateTime CreatedUtc);

    private sealed record LedgerEntry(string Id, string Currency, decimal Amount, decimal Fee, string BusinessType, DateTime CreatedUtc);

    private sealed record ClosedPosition(string Id, DateTime CloseTimeUtc, decimal Pnl, decimal TradeFee, decimal FundingFee, string Side);

    private sealed record ApiCallResult(JsonObject Response, string Issue);

    private sealed record CachedAnalytics(DateTime LoadedUtc, AnalyticsOverviewModel Analytics);

    public KuCoinDirectClient()
    {
        // Each host gets its own client because the base address and timeout differ: the futures
        // host waits up to 15 seconds and the broker host up to 20.
        DirectHttp = new HttpClient
        {
            BaseAddress = new Uri("https://api-futures.kucoin.com"),
            Timeout = TimeSpan.FromSeconds(15)
        };

        BrokerHttp = new HttpClient
        {
            BaseAddress = new Uri("https://api-broker.kucoin.com"),
            Timeout = TimeSpan.FromSeconds(20)
        };

        // throttle, copyConfirmThrottle and businessCacheLock each admit one caller at a time, so
        // they work as async mutexes. brokerHttpThrottle admits five.
        throttle = new SemaphoreSlim(1, 1);
        copyConfirmThrottle = new SemaphoreSlim(1, 1);
        brokerHttpThrottle = new SemaphoreSlim(BrokerFundingRequestConcurrency, BrokerFundingRequestConcurrency);
        businessCacheLock = new SemaphoreSlim(1, 1);
        // Analytics keys compare ordinally, so keys that differ only in case are separate entries,
        // unlike contractCache.
        analyticsCacheByKey = new Dictionary<string, CachedAnalytics>(StringComparer.Ordinal);

        // Case-insensitive matching lets response fields bind to properties whatever their
        // capitalisation.
        JsonOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        };

        // Symbol lookups ignore case. The dictionary starts empty, and contractCacheLoadedUtc
        // stays at the default DateTime.MinValue.
        contractCache = new Dictionary<string, ContractSpec>(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Dispose releases throttle, copyConfirmThrottle and both HTTP clients, so the instance must
    /// not be used after this call.
    /// </summary>
    public void Dispose()
    {
        throttle.Dispose();
        copyConfirmThrottle.Dispose();
        DirectHttp.Dispose();
        BrokerHttp.Dispose();
    }
}
