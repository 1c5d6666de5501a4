namespace TalroNia.Mobile;

/// <summary>Dashboard refresh settings.</summary>
public static class DashboardService
{
    /// <summary>Default refresh interval in seconds.</summary>
    public const int DefaultRefreshSeconds = 60;
}
