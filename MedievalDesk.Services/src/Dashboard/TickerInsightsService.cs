using MedievalDesk.Core.Dashboard;
using MedievalDesk.Core.Entities;
using MedievalDesk.Data;
using Microsoft.EntityFrameworkCore;

namespace MedievalDesk.Services.Dashboard;

/// <summary>
/// Computes the ticker insights server-side.  The ownership check is a
/// <see cref="System.Collections.Generic.HashSet{T}.Contains"/> lookup on the
/// materialised catalogue rather than a per-type <c>EXISTS</c> subquery.
/// </summary>
public class TickerInsightsService : ITickerInsightsService
{
    private readonly CatalogDbContext _catalog;
    private readonly UserDbContext _user;

    public TickerInsightsService(CatalogDbContext catalog, UserDbContext user)
    {
        _catalog = catalog;
        _user = user;
    }

    public async Task<TickerInsights> GetAsync(CancellationToken ct = default)
    {
        // Materialise the catalogue once, projected down to scalars; it serves
        // the progress breakdown and the pickers below.
        var types = await _catalog.CoinTypes.AsNoTracking()
            .Select(t => new
            {
                t.Id,
                t.HistoricalEntity,
                t.Authority,
                Year = t.StartYear ?? t.DateFrom,
                End = t.EndYear ?? t.DateTo
            })
            .ToListAsync(ct);

        // Every collection coin's type id, as a set for O(1) ownership checks.
        List<Guid> ownedList = await _user.CollectionCoins.AsNoTracking()
            .Where(c => c.CoinTypeId != null)
            .Select(c => c.CoinTypeId!.Value)
            .Distinct()
            .ToListAsync(ct);
        // Ownership is counted per catalogue type, so a type held as several coins counts once;
        // ids absent from the catalogue never match.
        var ownedIds = ownedList.ToHashSet();

        // ── Progress by historical entity ──────────────────────────────────
        var byEntity = types
            .Select(t => new
            {
                t.Id,
                t.Year,
                t.End,
                Entity = string.IsNullOrWhiteSpace(t.HistoricalEntity) ? t.Authority : t.HistoricalEntity
            })
            .Where(t => !string.IsNullOrWhiteSpace(t.Entity))
            .GroupBy(t => t.Entity!)
            .ToList();

        // Only entities with at least one owned type are listed. Ties on owned count go to the
        // higher completion ratio, then ordinal name, so the order is stable; CatalogueTypes is at
        // least one per group, so the ratio never divides by zero.
        var progress = byEntity
            .Select(g => new EntityProgress(
                g.Key,
                g.Count(t => ownedIds.Contains(t.Id)),
                g.Count()))
            .Where(p => p.OwnedTypes > 0)
            .OrderByDescending(p => p.OwnedTypes)
            .ThenByDescending(p => (double)p.OwnedTypes / p.CatalogueTypes)
            .ThenBy(p => p.Entity, StringComparer.Ordinal)
            .ToList();

        // ── One random type not yet owned, for the "fact" ticker ───────────
        var unowned = types.Where(t => !ownedIds.Contains(t.Id)).ToList();
        // When every catalogue type is owned, fall back to the whole catalogue so a highlight is
        // still shown; an empty catalogue leaves it null.
        var pool = unowned.Count > 0 ? unowned : types;

        Guid? highlightId = pool.Count > 0
            ? pool[Random.Shared.Next(pool.Count)].Id
            : null;
        // The full entity is loaded in a second query only for the chosen id, keeping the
        // catalogue-wide query to scalars.
        CoinType? highlight = highlightId is null
            ? null
            : await _catalog.CoinTypes.AsNoTracking().FirstOrDefaultAsync(t => t.Id == highlightId, ct);

        // ── Oldest type by year ────────────────────────────────────────────
        Guid? oldestId = types
            .Where(t => t.Year.HasValue)
            .OrderBy(t => t.Year)
            .Select(t => (Guid?)t.Id)
            .FirstOrDefault();
        CoinType? oldestType = oldestId is null
            ? null
            : await _catalog.CoinTypes.AsNoTracking().FirstOrDefaultAsync(t => t.Id == oldestId, ct);

        // ── Largest entity — type count plus its year span ─────────────────
        var largest = byEntity
            .OrderByDescending(g => g.Count())
            .ThenBy(g => g.Key, StringComparer.Ordinal)
            .FirstOrDefault();

        // The span runs from the earliest start year to the latest end year, using a type's start
        // year when it has no end. Min and Max ignore nulls, so an entity with no dated types
        // yields null bounds.
        EntityFact? largestFact = largest is null
            ? null
            : new EntityFact(
                largest.Key,
                largest.Count(),
                largest.Min(t => t.Year),
                largest.Max(t => t.End ?? t.Year));

        // TopEntity carries the largest entity's fact, not the oldest type.
        return new TickerInsights(
            CatalogueTypes: types.Count,
            OwnedTypes: types.Count(t => ownedIds.Contains(t.Id)),
            Entities: progress,
            Highlight: highlight,
            OldestType: oldestType,
            TopEntity: largestFact);
    }
}
