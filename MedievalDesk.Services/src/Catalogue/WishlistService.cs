/*
 * Stores which catalogue coin types the user wants as rows in the user database, keyed by coin
 * type id, and loads the wanted types themselves from the catalogue database. GetWantedAsync reads
 * the ids on the user side first and then queries the catalogue with them, because the two
 * contexts are separate and cannot be joined in one query.
 */
using MedievalDesk.Core.Catalogue;
using MedievalDesk.Core.Entities;
using MedievalDesk.Data;
using Microsoft.EntityFrameworkCore;

namespace MedievalDesk.Services.Catalogue;

/// <summary>
/// The wishlist in the user file's Wishlist table; the types come from the catalogue file.
/// </summary>
public class WishlistService : IWishlistService
{
    private readonly UserDbContext _user;
    private readonly CatalogDbContext _catalog;

    public WishlistService(UserDbContext user, CatalogDbContext catalog)
    {
        _user = user;
        _catalog = catalog;
    }

    public async Task<IReadOnlyList<CoinType>> GetWantedAsync(CancellationToken ct = default)
    {
        var ids = await GetWantedIdsAsync(ct);
        return await _catalog.CoinTypes.AsNoTracking().Include(t => t.Images)
            .Where(t => ids.Contains(t.Id)).OrderBy(t => t.Authority).ToListAsync(ct);
    }

    public async Task<IReadOnlyList<Guid>> GetWantedIdsAsync(CancellationToken ct = default)
        => await _user.Wishlist.AsNoTracking().Select(w => w.CoinTypeId).ToListAsync(ct);

    public Task<bool> IsWantedAsync(Guid coinTypeId, CancellationToken ct = default)
        => _user.Wishlist.AnyAsync(w => w.CoinTypeId == coinTypeId, ct);

    /// <summary>
    /// A row is added only when the type is wanted and absent, and removed only when it is unwanted
    /// and present; otherwise the save writes nothing, so repeating a call with the same value
    /// still leaves one row or none.
    /// </summary>
    public async Task SetWantedAsync(Guid coinTypeId, bool wanted, CancellationToken ct = default)
    {
        var entry = await _user.Wishlist.FirstOrDefaultAsync(w => w.CoinTypeId == coinTypeId, ct);
        if (wanted && entry is null)
            _user.Wishlist.Add(new WishlistEntry { CoinTypeId = coinTypeId, AddedAt = DateTime.UtcNow });
        else if (!wanted && entry is not null)
            _user.Wishlist.Remove(entry);
        await _user.SaveChangesAsync(ct);
    }
}
