/*
 * Dashboard contract: aggregate statistics, and a featured coin looked up by coin type id,
 * possibly absent.
 */
using MedievalDesk.Core.Entities;

namespace MedievalDesk.Core.Dashboard;

public interface IDashboardService
{
    Task<DashboardStats> GetStatsAsync(CancellationToken ct = default);

    Task<FeaturedCoin?> GetFeaturedAsync(Guid coinTypeId, CancellationToken ct = default);
}
