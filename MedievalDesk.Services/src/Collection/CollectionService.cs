/*
 * Reads and writes owned coins in the user database and attaches catalogue types from the separate
 * catalogue database through WithTypesAsync, because the user model ignores CoinType. Reads are
 * untracked and include images, and sometimes provenance in SortOrder. Each write saves and then
 * clears the change tracker, and picture files are deleted through image storage only after the
 * save.
 */
using System.Text.RegularExpressions;
using MedievalDesk.Core;
using MedievalDesk.Core.Collection;
using MedievalDesk.Core.Entities;
using MedievalDesk.Core.Images;
using MedievalDesk.Data;
using Microsoft.EntityFrameworkCore;

namespace MedievalDesk.Services.Collection;

/// <summary>
/// The owned coins in the user file; each coin's CoinType is filled from the catalogue file.
/// </summary>
public class CollectionService : ICollectionService
{
    private readonly UserDbContext _user;
    private readonly CatalogDbContext _catalog;
    private readonly IImageStorage _images;

    public CollectionService(UserDbContext user, CatalogDbContext catalog, IImageStorage images)
    {
        _user = user;
        _catalog = catalog;
        _images = images;
    }

    public async Task<IReadOnlyList<CollectionCoin>> GetAllAsync(CancellationToken ct = default)
        => await WithTypesAsync(await _user.CollectionCoins.AsNoTracking().Include(c => c.Images)
            .OrderBy(c => c.InventoryNumber).ToListAsync(ct), ct);

    public async Task<CollectionCoin?> GetByIdAsync(Guid id, CancellationToken ct = default)
    {
        var coin = await _user.CollectionCoins.AsNoTracking().Include(c => c.Images)
            .Include(c => c.ProvenanceEvents.OrderBy(p => p.SortOrder))
            .FirstOrDefaultAsync(c => c.Id == id, ct);
        // The coin is wrapped in a one-element list to reuse WithTypesAsync, which returns the
        // same list, so index 0 is that coin.
        return coin is null ? null : (await WithTypesAsync([coin], ct))[0];
    }

    public async Task<Guid> AddAsync(CollectionCoin coin, CancellationToken ct = default)
    {
        _user.CollectionCoins.Add(coin);
        await _user.SaveChangesAsync(ct);
        // Clearing detaches the saved entities, so a later update or delete in the same context
        // does not meet an instance with the same key that is already tracked.
        _user.ChangeTracker.Clear();
        return coin.Id;
    }

    /// <summary>
    /// Writes the coin's own fields; its images and provenance have members of their own.
    /// </summary>
    public async Task UpdateAsync(CollectionCoin coin, CancellationToken ct = default)
    {
        // The coin is loaded tracked so that SetValues copies the scalar fields and marks only the
        // changed ones; an unknown id is ignored.
        var existing = await _user.CollectionCoins.FirstOrDefaultAsync(c => c.Id == coin.Id, ct);
        if (existing is null) return;
        _user.Entry(existing).CurrentValues.SetValues(coin);
        await _user.SaveChangesAsync(ct);
        _user.ChangeTracker.Clear();
    }

    public async Task DeleteAsync(Guid id, CancellationToken ct = default)
    {
        var coin = await _user.CollectionCoins.Include(c => c.Images).Include(c => c.ProvenanceEvents).FirstOrDefaultAsync(c => c.Id == id, ct);
        if (coin is null) return;
        // The paths are captured before removal, and the files are deleted only after the save
        // succeeds, so a failed save leaves the pictures in place.
        var paths = coin.Images.Select(i => i.LocalPath).ToList();
        _user.CollectionCoins.Remove(coin);
        await _user.SaveChangesAsync(ct);
        _user.ChangeTracker.Clear();
        foreach (var path in paths) _images.DeleteIfExists(path);
    }

    public async Task ReplaceImageAsync(Guid coinId, ImageAsset image, CancellationToken ct = default)
    {
        // Every existing image on that side is removed, so after this call the coin has exactly
        // one image on that side.
        var old = await _user.ImageAssets.Where(i => i.CollectionCoinId == coinId && i.Side == image.Side).ToListAsync(ct);
        _user.ImageAssets.RemoveRange(old);
        image.CollectionCoinId = coinId;
        image.IsUserOwned = true;
        _user.ImageAssets.Add(image);
        await _user.SaveChangesAsync(ct);
        _user.ChangeTracker.Clear();
        // A file is kept when the new image reuses its path, so storing the same picture again
        // does not delete it.
        foreach (var i in old.Where(i => i.LocalPath != image.LocalPath)) _images.DeleteIfExists(i.LocalPath);
    }

    public async Task SetProvenanceAsync(Guid coinId, IEnumerable<ProvenanceEvent> events, CancellationToken ct = default)
    {
        // The whole chain is replaced: the old rows go, and the given events are numbered 0, 1, 2
        // in enumeration order, so SortOrder follows the order passed in.
        _user.ProvenanceEvents.RemoveRange(await _user.ProvenanceEvents.Where(p => p.CollectionCoinId == coinId).ToListAsync(ct));
        var order = 0;
        foreach (var e in events)
        {
            e.CollectionCoinId = coinId;
            e.SortOrder = order++;
            _user.ProvenanceEvents.Add(e);
        }
        await _user.SaveChangesAsync(ct);
        _user.ChangeTracker.Clear();
    }

    /// <summary>
    /// Takes the highest number that ends an inventory number and adds one, keeping its prefix and
    /// width: "MD-0041" gives "MD-0042".
    /// </summary>
    public async Task<string?> SuggestInventoryNumberAsync(CancellationToken ct = default)
    {
        var used = await _user.CollectionCoins.Where(c => c.InventoryNumber != null).Select(c => c.InventoryNumber!).ToListAsync(ct);
        // The lazy prefix leaves the whole trailing digit run as the number; values without
        // trailing digits are skipped. The ordering is numeric across prefixes: from "A-9" and
        // "B-10", "B-10" wins and gives "B-11".
        var last = used.Select(n => Regex.Match(n.Trim(), @"^(.*?)(\d+)$")).Where(m => m.Success)
            .OrderByDescending(m => long.Parse(m.Groups[2].Value)).FirstOrDefault();
        if (last is null) return null;
        var digits = last.Groups[2].Value;
        // Padding keeps the width where it can: "0099" gives "0100", while "99" gives "100".
        return last.Groups[1].Value + (long.Parse(digits) + 1).ToString().PadLeft(digits.Length, '0');
    }

    public async Task<IReadOnlyList<CollectionCoin>> GetWithProvenanceAsync(CancellationToken ct = default)
        => await WithTypesAsync(await _user.CollectionCoins.AsNoTracking().Include(c => c.Images)
            .Include(c => c.ProvenanceEvents.OrderBy(p => p.SortOrder))
            .Where(c => c.ProvenanceEvents.Any()).OrderBy(c => c.InventoryNumber).ToListAsync(ct), ct);

    public async Task<IReadOnlyList<CollectionCoin>> GetForSaleAsync(CancellationToken ct = default)
        => await WithTypesAsync(await _user.CollectionCoins.AsNoTracking().Include(c => c.Images)
            .Where(c => c.Status == CoinStatus.ForSale).OrderBy(c => c.InventoryNumber).ToListAsync(ct), ct);

    private async Task<List<CollectionCoin>> WithTypesAsync(List<CollectionCoin> coins, CancellationToken ct)
    {
        // Distinct ids keep the catalogue query to one row per type, and when no coin is linked
        // the catalogue is not queried at all.
        var ids = coins.Where(c => c.CoinTypeId != null).Select(c => c.CoinTypeId!.Value).Distinct().ToList();
        if (ids.Count == 0) return coins;
        var types = await _catalog.CoinTypes.AsNoTracking().Include(t => t.Images)
            .Where(t => ids.Contains(t.Id)).ToDictionaryAsync(t => t.Id, ct);
        foreach (var c in coins)
            if (c.CoinTypeId is { } id && types.TryGetValue(id, out var t)) c.CoinType = t;
        return coins;
    }
}
