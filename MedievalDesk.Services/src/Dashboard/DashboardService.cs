using MedievalDesk.Core;

namespace MedievalDesk.Services.Dashboard;

/// <summary>
/// Keys of the dashboard's labels.
/// </summary>
public static class DashboardService
{
    /// <summary>
    /// The string-table key of a period's label, e.g. "PeriodHigh".
    /// </summary>
    public static string PeriodKey(MedievalPeriod period) => "Period" + period;
}
