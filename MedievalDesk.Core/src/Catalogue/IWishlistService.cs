/*
 * Wishlist contract over coin types: reads wanted types or just their ids, checks one id, and sets
 * or clears its flag.
 */
using MedievalDesk.Core.Entities;

namespace MedievalDesk.Core.Catalogue;

public interface IWishlistService
{
    Task<IReadOnlyList<CoinType>> GetWantedAsync(CancellationToken ct = default);
    Task<IReadOnlyList<Guid>> GetWantedIdsAsync(CancellationToken ct = default);
    Task<bool> IsWantedAsync(Guid coinTypeId, CancellationToken ct = default);
    Task SetWantedAsync(Guid coinTypeId, bool wanted, CancellationToken ct = default);
}
