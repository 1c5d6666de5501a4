/*
 * Mutable data holders for broker business figures: one aggregate carries headline counts and
 * totals for volume, fees and commission, plus lists of per-currency summaries, clients,
 * transactions and settlements built from the four classes below. None of the classes contains
 * logic. Defaults make a freshly built aggregate read as unavailable with a not-loaded status,
 * with empty strings instead of null text and empty lists instead of null collections, so
 * consumers can read it before any data is assigned.
 */
using System;
using System.Collections.Generic;

namespace TalroNia.Mobile;

public sealed class BrokerBusinessModel
{
    public bool Available { get; set; }
    public bool Partial { get; set; }
    /// <summary>
    /// The default text describes the state before any data is assigned, alongside Available and
    /// Partial defaulting to false.
    /// </summary>
    public string Status { get; set; } = "Broker data has not loaded.";
    /// <summary>
    /// Null means no refresh time has been recorded; being nullable, it stays null on a new
    /// instance rather than taking DateTime.MinValue.
    /// </summary>
    public DateTime? RefreshedUtc { get; set; }
    public string RangeLabel { get; set; } = string.Empty;
    /// <summary>
    /// The aggregate defaults to USDT, while every item class defaults Currency to an empty string,
    /// so an unset item currency can be told apart from the aggregate's default.
    /// </summary>
    public string Currency { get; set; } = "USDT";
    public int RegisteredClients { get; set; }
    public int LoadedClients { get; set; }
    public int TradingClients { get; set; }
    public int ActiveClients30Days { get; set; }
    public int InvitedClients { get; set; }
    public int TransactionCount30Days { get; set; }
    public decimal TotalTradingVolume { get; set; }
    public decimal TaggedTradingVolume { get; set; }
    public decimal UntaggedTradingVolume { get; set; }
    public decimal TotalTradingFees { get; set; }
    public decimal TaggedTradingFees { get; set; }
    public decimal UntaggedTradingFees { get; set; }
    public decimal CalculatedCommission { get; set; }
    public decimal PaidCommission { get; set; }
    public decimal OpenCommission { get; set; }
    public int PaidSettlements { get; set; }
    public int OpenSettlements { get; set; }

    /// <summary>
    /// Collection expressions start these as empty lists, so enumerating a default instance yields
    /// nothing instead of throwing; the public setters can still replace them with null.
    /// </summary>
    public List<BrokerCurrencySummaryModel> CurrencyTotals { get; set; } = [];
    public List<BrokerClientModel> Clients { get; set; } = [];
    public List<BrokerTransactionModel> Transactions { get; set; } = [];
    public List<BrokerSettlementModel> Settlements { get; set; } = [];
}

/// <summary>
/// Holds one row per Currency string; nothing here prevents two rows in a list from sharing the
/// same Currency value.
/// </summary>
public sealed class BrokerCurrencySummaryModel
{
    public string Currency { get; set; } = string.Empty;
    public decimal TotalTradingVolume { get; set; }
    public decimal TotalTradingFees { get; set; }
    public decimal TransactionVolume30Days { get; set; }
    public decimal TransactionFees30Days { get; set; }
    public decimal CalculatedCommission { get; set; }
    public decimal PaidCommission { get; set; }
    public decimal OpenCommission { get; set; }
}

public sealed class BrokerClientModel
{
    public string Uid { get; set; } = string.Empty;
    public string NickName { get; set; } = string.Empty;
    public DateTime? RegistrationUtc { get; set; }
    public bool InvitedByMe { get; set; }
    public bool HasTraded { get; set; }
    public decimal TotalTradingVolume { get; set; }
    public decimal TotalFee { get; set; }
    public decimal TotalCommission { get; set; }
    public decimal TaggedTradingVolume { get; set; }
    public decimal UntaggedTradingVolume { get; set; }
    public decimal TaggedFee { get; set; }
    public decimal UntaggedFee { get; set; }
    public decimal TaggedCommission { get; set; }
    public decimal UntaggedCommission { get; set; }
    public string Currency { get; set; } = string.Empty;
}

public sealed class BrokerTransactionModel
{
    public DateTime? TradeUtc { get; set; }
    public string Uid { get; set; } = string.Empty;
    public string NickName { get; set; } = string.Empty;
    public bool InvitedByMe { get; set; }
    public decimal Volume { get; set; }
    public decimal Fee { get; set; }
    public decimal Commission { get; set; }
    public decimal TaggedVolume { get; set; }
    public decimal TaggedFee { get; set; }
    public decimal TaggedCommission { get; set; }
    public string Currency { get; set; } = string.Empty;
    public string Cursor { get; set; } = string.Empty;
}

/// <summary>
/// RebateType and StatusCode are raw integers kept beside StatusLabel and Paid; the class does not
/// derive the label or the Paid flag from the code, so each must be set on its own.
/// </summary>
public sealed class BrokerSettlementModel
{
    public string Site { get; set; } = string.Empty;
    public int RebateType { get; set; }
    public int StatusCode { get; set; }
    public string StatusLabel { get; set; } = string.Empty;
    public bool Paid { get; set; }
    /// <summary>
    /// The period bounds and the payout time are all nullable, so any of them can be absent without
    /// a placeholder date.
    /// </summary>
    public DateTime? PeriodStartUtc { get; set; }
    public DateTime? PeriodEndUtc { get; set; }
    public DateTime? PayoutUtc { get; set; }
    public int TradingClients { get; set; }
    public int TaggedClients { get; set; }
    public int InvitedClients { get; set; }
    public decimal TaggedVolume { get; set; }
    public decimal UntaggedVolume { get; set; }
    public decimal TaggedCommission { get; set; }
    public decimal UntaggedCommission { get; set; }
    public decimal TotalCommission { get; set; }
    public string Currency { get; set; } = string.Empty;
}
