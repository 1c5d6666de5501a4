/*
 * Top-level dashboard document that groups bot health, two route snapshots, lead and broker
 * business sections, analytics and alerts, each defaulted to a new instance or an empty list so no
 * section is null on construction. BotHealthModel uses nullable numbers and times so unknown
 * process details stay null instead of reading as zero.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TalroNia.Mobile;

public sealed class DashboardDocument
{
    public int SchemaVersion { get; set; }
    public string InstanceName { get; set; } = string.Empty;
    public DateTime GeneratedUtc { get; set; }
    public int SuggestedRefreshSeconds { get; set; }
    public BotHealthModel Bot { get; set; } = new();
    public RouteSnapshotModel Standard { get; set; } = new();
    public RouteSnapshotModel Lead { get; set; } = new();
    public LeadBusinessModel LeadBusiness { get; set; } = new();
    public BrokerBusinessModel Broker { get; set; } = new();
    public AnalyticsOverviewModel Analytics { get; set; } = new();
    public List<AlertModel> Alerts { get; set; } = [];
}

public sealed class RouteSnapshotModel
{
}

public sealed class LeadBusinessModel
{
}

public sealed class AlertModel
{
}

public sealed class BotHealthModel
{
    public bool Running { get; set; }
    public bool Responding { get; set; }
    public bool WindowVisible { get; set; }
    public int ProcessCount { get; set; }
    public int? ProcessId { get; set; }
    public double? WorkingSetMb { get; set; }
    public int? ThreadCount { get; set; }
    public DateTime? StartedUtc { get; set; }
    public DateTime? LogUpdatedUtc { get; set; }
    public long? LogSizeBytes { get; set; }
    /// <summary>
    /// Defaults to Unknown, consistent with Running and Responding defaulting to false before any
    /// health data is set.
    /// </summary>
    public string Status { get; set; } = "Unknown";
}
