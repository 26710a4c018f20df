/*
 * Single asynchronous call that returns the TickerInsights for the dashboard.
 */
namespace MedievalDesk.Core.Dashboard;

public interface ITickerInsightsService
{
    Task<TickerInsights> GetAsync(CancellationToken ct = default);
}
