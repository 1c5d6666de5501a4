using System.Text.Json.Serialization;

namespace TalroNia.Mobile;

/// <summary>Complete read-only analytics model for the app dashboard.</summary>
public sealed class AnalyticsOverviewModel
{
    /// <summary>Refresh time.</summary>
    public DateTime? RefreshedUtc { get; set; }
    /// <summary>Human-readable status.</summary>
    public string Status { get; set; } = string.Empty;
    /// <summary>Selected analytics period start.</summary>
    public DateTime RangeStartUtc { get; set; }
    /// <summary>Selected analytics period end.</summary>
    public DateTime RangeEndUtc { get; set; }
    /// <summary>Human-readable selected period label.</summary>
    public string RangeLabel { get; set; } = string.Empty;
    /// <summary>Combined Standard+Lead exposure, performance and risk.</summary>
    public RouteAnalyticsModel Combined { get; set; } = new();
    /// <summary>Standard Futures analytics.</summary>
    public RouteAnalyticsModel Standard { get; set; } = new();
    /// <summary>Lead Futures analytics.</summary>
    public RouteAnalyticsModel Lead { get; set; } = new();
}

/// <summary>Route-specific analytics.</summary>
public sealed class RouteAnalyticsModel
{
    /// <summary>Route label.</summary>
    public string Route { get; set; } = string.Empty;
    /// <summary>Total absolute position notional (USDT).</summary>
    public decimal ExposureUsdt { get; set; }
    /// <summary>Total reported position margin (USDT).</summary>
    public decimal MarginUsedUsdt { get; set; }
    /// <summary>Margin as percentage of account equity.</summary>
    public decimal? MarginUsagePercent { get; set; }
    /// <summary>Closest liquidation distance across open positions.</summary>
    public decimal? MinimumLiquidationDistancePercent { get; set; }
    /// <summary>Exposure-weighted leverage.</summary>
    public decimal? AverageLeverage { get; set; }
    /// <summary>Long position count.</summary>
    public int LongPositions { get; set; }
    /// <summary>Short position count.</summary>
    public int ShortPositions { get; set; }
    /// <summary>Last 24 hours.</summary>
    public PerformancePeriodModel Last24Hours { get; set; } = new();
    /// <summary>Last seven days.</summary>
    public PerformancePeriodModel Last7Days { get; set; } = new();
    /// <summary>Last 30 days.</summary>
    public PerformancePeriodModel Last30Days { get; set; } = new();
    /// <summary>Selected period performance.</summary>
    public PerformancePeriodModel SelectedPeriod { get; set; } = new();
    /// <summary>Full cumulative equity curve.</summary>
    public List<PerformancePointModel> EquityCurve { get; set; } = [];
    /// <summary>Selected period cumulative equity curve.</summary>
    public List<PerformancePointModel> SelectedCurve { get; set; } = [];
    /// <summary>Daily profit and loss.</summary>
    public List<DailyPnlModel> DailyPnl { get; set; } = [];
    /// <summary>Risk summary.</summary>
    public RiskAssessmentModel Risk { get; set; } = new();
}

/// <summary>Performance metrics for one period.</summary>
public sealed class PerformancePeriodModel
{
    /// <summary>Closed trade count.</summary>
    public int ClosedTrades { get; set; }
    /// <summary>Winning trades.</summary>
    public int Wins { get; set; }
    /// <summary>Losing trades.</summary>
    public int Losses { get; set; }
    /// <summary>Break-even trades.</summary>
    public int FlatTrades { get; set; }
    /// <summary>Win percentage.</summary>
    public decimal WinRatePercent { get; set; }
    /// <summary>Net realized profit and loss.</summary>
    public decimal NetPnl { get; set; }
    /// <summary>Positive realized profit.</summary>
    public decimal GrossProfit { get; set; }
    /// <summary>Negative realized profit.</summary>
    public decimal GrossLoss { get; set; }
    /// <summary>Trade fees.</summary>
    public decimal TradeFees { get; set; }
    /// <summary>Funding cost.</summary>
    public decimal FundingFees { get; set; }
    /// <summary>Average trade result.</summary>
    public decimal AverageTrade { get; set; }
    /// <summary>Average winning trade.</summary>
    public decimal AverageWin { get; set; }
    /// <summary>Average losing trade.</summary>
    public decimal AverageLoss { get; set; }
    /// <summary>Best trade.</summary>
    public decimal BestTrade { get; set; }
    /// <summary>Worst trade.</summary>
    public decimal WorstTrade { get; set; }
    /// <summary>Profit factor.</summary>
    public decimal ProfitFactor { get; set; }
    /// <summary>Payoff ratio.</summary>
    public decimal PayoffRatio { get; set; }
    /// <summary>Maximum realized drawdown.</summary>
    public decimal MaximumDrawdown { get; set; }
    /// <summary>Closed long trades.</summary>
    public int LongTrades { get; set; }
    /// <summary>Closed short trades.</summary>
    public int ShortTrades { get; set; }
}

/// <summary>Timestamped equity curve point.</summary>
public sealed class PerformancePointModel
{
    /// <summary>Point time.</summary>
    public DateTime TimeUtc { get; set; }
    /// <summary>Cumulative net realized profit and loss.</summary>
    public decimal CumulativePnl { get; set; }
}

/// <summary>Daily result.</summary>
public sealed class DailyPnlModel
{
    /// <summary>Daily boundary.</summary>
    public DateTime Date { get; set; }
    /// <summary>Net realized profit and loss.</summary>
    public decimal Pnl { get; set; }
    /// <summary>Trade count.</summary>
    public int Trades { get; set; }
}

/// <summary>Risk summary.</summary>
public sealed class RiskAssessmentModel
{
    /// <summary>Composite 0-100 risk score.</summary>
    public int Score { get; set; }
    /// <summary>Low, moderate, high or critical.</summary>
    public string Level { get; set; } = string.Empty;
    /// <summary>Risk explanation.</summary>
    public string Summary { get; set; } = string.Empty;
    /// <summary>Liquidation risk score.</summary>
    public decimal LiquidationRisk { get; set; }
    /// <summary>Margin risk score.</summary>
    public decimal MarginRisk { get; set; }
    /// <summary>Protection risk score.</summary>
    public decimal ProtectionRisk { get; set; }
    /// <summary>Leverage risk score.</summary>
    public decimal LeverageRisk { get; set; }
    /// <summary>Concentration risk score.</summary>
    public decimal ConcentrationRisk { get; set; }
    /// <summary>Drawdown risk score.</summary>
    public decimal DrawdownRisk { get; set; }
    /// <summary>Share of positions with protection, as a percentage.</summary>
    public decimal ProtectionCoveragePercent { get; set; }
    /// <summary>Largest position as percentage of exposure.</summary>
    public decimal LargestPositionPercent { get; set; }
    /// <summary>Maximum realized drawdown.</summary>
    public decimal MaximumDrawdownUsdt { get; set; }
    /// <summary>Maximum realized drawdown as percentage of account equity.</summary>
    public decimal MaximumDrawdownPercent { get; set; }
}
