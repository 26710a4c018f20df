/*
 * Provides read, filter and edit operations over the coin-type catalogue through one shared
 * database context. Counting and paging both narrow the query through Apply, so a filtered count
 * matches the pages read with the same filter. The lookup-list methods return the distinct
 * non-empty values of single columns, sorted, for use as filter choices and search hints.
 * Related-type lookup and group counting pick a type's group with the same rules, tribe first for
 * Gaulish types and then authority. Reads run without change tracking, while the update and image
 * methods load a tracked entity, change it and save it.
 */
using MedievalDesk.Core;
using MedievalDesk.Core.Catalogue;
using MedievalDesk.Core.Entities;
using MedievalDesk.Data;
using Microsoft.EntityFrameworkCore;

namespace MedievalDesk.Services.Catalogue;

public class CatalogueService : ICatalogueService
{
    private readonly CatalogDbContext _db;
    public CatalogueService(CatalogDbContext db) { _db = db; }

    /// <summary>
    /// Passing the same filter given to GetPageAsync yields the total row count for that page set,
    /// without loading any rows.
    /// </summary>
    public Task<int> CountAsync(CatalogueFilter? filter = null, CancellationToken ct = default)
        => Apply(_db.CoinTypes.AsNoTracking(), filter).CountAsync(ct);

    /// <summary>
    /// Images are loaded with each type; skip and take are handed to the database unchanged after
    /// filtering and sorting.
    /// </summary>
    public async Task<IReadOnlyList<CoinType>> GetPageAsync(int skip, int take, CatalogueFilter? filter = null, CancellationToken ct = default)
    {
        IQueryable<CoinType> q = Apply(_db.CoinTypes.AsNoTracking().Include(t => t.Images), filter);
        // A fixed sort order, ending on the unique id, keeps Skip and Take pages consistent between calls.
        q = q.OrderBy(t => t.Authority).ThenBy(t => t.Denomination).ThenBy(t => t.DateFrom).ThenBy(t => t.Id);
        return await q.Skip(skip).Take(take).ToListAsync(ct);
    }

    /// <summary>
    /// Null and empty values are left out, and the Distinct and OrderBy steps run in the database;
    /// the following four list methods use the same pattern, each on its own column.
    /// </summary>
    public async Task<IReadOnlyList<string>> GetMaterialsAsync(CancellationToken ct = default)
        => await _db.CoinTypes.AsNoTracking().Where(t => t.Material != null && t.Material != "").Select(t => t.Material!).Distinct().OrderBy(m => m).ToListAsync(ct);

    public async Task<IReadOnlyList<string>> GetDenominationsAsync(CancellationToken ct = default)
        => await _db.CoinTypes.AsNoTracking().Where(t => t.Denomination != null && t.Denomination != "").Select(t => t.Denomination!).Distinct().OrderBy(d => d).ToListAsync(ct);

    public async Task<IReadOnlyList<string>> GetHistoricalEntitiesAsync(CancellationToken ct = default)
        => await _db.CoinTypes.AsNoTracking().Where(t => t.HistoricalEntity != null && t.HistoricalEntity != "").Select(t => t.HistoricalEntity!).Distinct().OrderBy(e => e).ToListAsync(ct);

    public async Task<IReadOnlyList<string>> GetDynastiesAsync(CancellationToken ct = default)
        => await _db.CoinTypes.AsNoTracking().Where(t => t.Dynasty != null && t.Dynasty != "").Select(t => t.Dynasty!).Distinct().OrderBy(d => d).ToListAsync(ct);

    public async Task<IReadOnlyList<string>> GetTerritoriesAsync(CancellationToken ct = default)
        => await _db.CoinTypes.AsNoTracking().Where(t => t.ModernTerritoryCode != null && t.ModernTerritoryCode != "").Select(t => t.ModernTerritoryCode!).Distinct().OrderBy(c => c).ToListAsync(ct);

    public async Task<IReadOnlyList<string>> GetRulersAsync(CancellationToken ct = default)
        => await _db.CoinTypes.AsNoTracking().Where(t => t.Ruler != null && t.Ruler != "").Select(t => t.Ruler!).Distinct().OrderBy(r => r).ToListAsync(ct);

    /// <summary>
    /// Tribes are offered as authorities because Apply matches an authority filter against either
    /// column; the two lists are merged in memory, so a value found in both columns appears once.
    /// </summary>
    public async Task<IReadOnlyList<string>> GetAuthoritiesAsync(CancellationToken ct = default)
    {
        var authorities = await _db.CoinTypes.AsNoTracking()
            .Where(t => t.Authority != null && t.Authority != "")
            .Select(t => t.Authority!).Distinct().ToListAsync(ct);
        var tribes = await _db.CoinTypes.AsNoTracking()
            .Where(t => t.Tribe != null && t.Tribe != "")
            .Select(t => t.Tribe!).Distinct().ToListAsync(ct);
        return authorities.Concat(tribes).Distinct().OrderBy(a => a).ToList();
    }

    /// <summary>
    /// The raw values are passed through CatalogTerms before merging, and duplicates are dropped
    /// ignoring case. LINQ Distinct keeps the first one seen, so a ruler's form wins over an equal
    /// authority or denomination form.
    /// </summary>
    public async Task<IReadOnlyList<string>> GetSearchSuggestionsAsync(CancellationToken ct = default)
    {
        var rulers = await _db.CoinTypes.AsNoTracking()
            .Where(t => t.Ruler != null && t.Ruler != "")
            .Select(t => t.Ruler!).Distinct().ToListAsync(ct);
        var authorities = await _db.CoinTypes.AsNoTracking()
            .Where(t => t.Authority != null && t.Authority != "")
            .Select(t => t.Authority!).Distinct().ToListAsync(ct);
        var denoms = await _db.CoinTypes.AsNoTracking()
            .Where(t => t.Denomination != null && t.Denomination != "")
            .Select(t => t.Denomination!).Distinct().ToListAsync(ct);

        return rulers.Select(r => CatalogTerms.Ruler(r!)!)
            .Concat(authorities.Select(a => CatalogTerms.Authority(a)!))
            .Concat(denoms.Select(d => CatalogTerms.Denomination(d)!))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderBy(s => s, StringComparer.CurrentCulture)
            .ToList();
    }

    /// <summary>
    /// Only types that have at least one image are returned, oldest first, and the type given by
    /// excludeId is never among them.
    /// </summary>
    public async Task<IReadOnlyList<CoinType>> GetRelatedTypesAsync(Guid excludeId, CoinCulture culture, string? authority, string? tribe, int limit = 12, CancellationToken ct = default)
    {
        IQueryable<CoinType> q = _db.CoinTypes.AsNoTracking()
            .Include(c => c.Images)
            .Where(c => c.Id != excludeId);

        // A Gaulish type with a tribe groups by that tribe in either the Tribe or the Authority
        // column. Any other type groups by authority. With neither value there is no group, so an
        // empty list is returned instead of an unfiltered one.
        if (culture == CoinCulture.Gaulish && !string.IsNullOrWhiteSpace(tribe))
            q = q.Where(c => c.Culture == CoinCulture.Gaulish && (c.Tribe == tribe || c.Authority == tribe));
        else if (!string.IsNullOrWhiteSpace(authority))
            q = q.Where(c => c.Authority == authority);
        else
            return Array.Empty<CoinType>();

        return await q
            .Where(c => c.Images.Any())
            .OrderBy(c => c.DateFrom)
            .ThenBy(c => c.Denomination)
            .Take(limit)
            .ToListAsync(ct);
    }

    /// <summary>
    /// Applies the same group rule as GetRelatedTypesAsync but counts every matching row, including
    /// the type itself and types without images, so it can exceed the related list's length; with
    /// no tribe or authority it returns 0.
    /// </summary>
    public async Task<int> CountGroupAsync(CoinCulture culture, string? authority, string? tribe, CancellationToken ct = default)
    {
        if (culture == CoinCulture.Gaulish && !string.IsNullOrWhiteSpace(tribe))
            return await _db.CoinTypes.CountAsync(c => c.Culture == CoinCulture.Gaulish && (c.Tribe == tribe || c.Authority == tribe), ct);
        if (!string.IsNullOrWhiteSpace(authority))
            return await _db.CoinTypes.CountAsync(c => c.Authority == authority, ct);
        return 0;
    }

    /// <summary>
    /// Each filter property that is set adds one Where, and all of them must hold; a null filter or
    /// blank strings add no condition.
    /// </summary>
    private static IQueryable<CoinType> Apply(IQueryable<CoinType> q, CatalogueFilter? f)
    {
        if (f is null) return q;
        if (f.Culture is { } c) q = q.Where(t => t.Culture == c);
        if (!string.IsNullOrWhiteSpace(f.Material)) q = q.Where(t => t.Material == f.Material);
        if (!string.IsNullOrWhiteSpace(f.Denomination)) q = q.Where(t => t.Denomination == f.Denomination);
        if (!string.IsNullOrWhiteSpace(f.Authority))
            q = q.Where(t => t.Authority == f.Authority || t.Tribe == f.Authority);
        if (f.AuthorityType is { } at) q = q.Where(t => t.AuthorityType == at);
        if (!string.IsNullOrWhiteSpace(f.HistoricalEntity)) q = q.Where(t => t.HistoricalEntity == f.HistoricalEntity);
        if (!string.IsNullOrWhiteSpace(f.Dynasty)) q = q.Where(t => t.Dynasty == f.Dynasty);
        if (f.VerificationStatus is { } vs) q = q.Where(t => t.VerificationStatus == vs);
        if (!string.IsNullOrWhiteSpace(f.ModernTerritory)) q = q.Where(t => t.ModernTerritoryCode == f.ModernTerritory);
        // A ruler filter also matches the Authority column, so a type that records its ruler only
        // as its authority is still found.
        if (!string.IsNullOrWhiteSpace(f.Ruler)) q = q.Where(t => t.Ruler == f.Ruler || t.Authority == f.Ruler);
        // Both bounds must be set or the range is ignored. The test is an overlap: with bounds
        // 1100 to 1199, a type dated 1150 to 1250 passes, since 1150 <= 1199 and 1250 >= 1100.
        // StartYear and EndYear take precedence, and DateFrom and DateTo are used when they are
        // null.
        if (f.CenturyFromYear is { } cf && f.CenturyToYear is { } cto)
            q = q.Where(t => (t.StartYear ?? t.DateFrom) <= cto && (t.EndYear ?? t.DateTo) >= cf);
        // A type is placed in a period by DateFrom, or by DateTo when DateFrom is null. Any Period
        // value other than the three names, null included, leaves the query unchanged.
        q = f.Period switch
        {
            "Early" => q.Where(t => (t.DateFrom ?? t.DateTo) < MedievalPeriods.HighStart),
            "High" => q.Where(t => (t.DateFrom ?? t.DateTo) >= MedievalPeriods.HighStart && (t.DateFrom ?? t.DateTo) < MedievalPeriods.LateStart),
            "Late" => q.Where(t => (t.DateFrom ?? t.DateTo) >= MedievalPeriods.LateStart),
            _ => q
        };
        return q;
    }

    /// <summary>
    /// References, external identifiers and images are loaded together, untracked, for one type.
    /// </summary>
    public async Task<CoinType> GetByIdAsync(Guid id, CancellationToken ct = default)
        => await _db.CoinTypes.AsNoTracking()
            .Include(t => t.References).Include(t => t.ExternalIdentifiers).Include(t => t.Images)
            .FirstOrDefaultAsync(t => t.Id == id, ct);

    /// <summary>
    /// An unknown id returns silently. Only the properties assigned below are copied; others such
    /// as Culture, Tribe or Dynasty keep their stored values.
    /// </summary>
    public async Task UpdateTypeAsync(CoinType type, CancellationToken ct = default)
    {
        var existing = await _db.CoinTypes.FirstOrDefaultAsync(x => x.Id == type.Id, ct);
        if (existing == null) return;

        existing.Authority = type.Authority;
        existing.Ruler = type.Ruler;
        existing.Denomination = type.Denomination;
        existing.Material = type.Material;
        existing.Mint = type.Mint;
        existing.Region = type.Region;
        existing.TypeFormat = type.TypeFormat;
        existing.WeightGrams = type.WeightGrams;
        existing.DiameterMm = type.DiameterMm;
        existing.AxisHours = type.AxisHours;
        existing.DateFrom = type.DateFrom;
        existing.DateTo = type.DateTo;
        existing.ObverseLegend = type.ObverseLegend;
        existing.ReverseLegend = type.ReverseLegend;
        existing.ObverseDescription = type.ObverseDescription;
        existing.ReverseDescription = type.ReverseDescription;
        existing.FrenchDisplayDescription = type.FrenchDisplayDescription;
        existing.ReferencePrimary = type.ReferencePrimary;
        existing.RicReference = type.RicReference;
        existing.CrawfordReference = type.CrawfordReference;
        existing.Notes = type.Notes;

        await _db.SaveChangesAsync(ct);
    }

    public async Task SetTypeImageAsync(Guid typeId, ImageSide side, ImageAsset image, CancellationToken ct = default)
    {
        // The type is loaded tracked with its images so the old images for this side can be
        // removed in the same save.
        var type = await _db.CoinTypes
            .Include(x => x.Images)
            .FirstOrDefaultAsync(x => x.Id == typeId, ct);
        if (type == null) return;

        // Every existing image on the given side is removed, not only one, so afterwards the type
        // holds exactly one image for that side.
        var toRemove = type.Images.Where(i => i.Side == side).ToList();
        _db.ImageAssets.RemoveRange(toRemove);

        // The caller's image object is changed in place: it gets a new id, is attached to this
        // type alone and detached from any collection coin, and is marked as user-owned.
        image.Id = Guid.NewGuid();
        image.CoinTypeId = typeId;
        image.CollectionCoinId = null;
        image.Side = side;
        image.IsUserOwned = true;
        _db.ImageAssets.Add(image);

        await _db.SaveChangesAsync(ct);
    }

    public async Task DeleteTypeAsync(Guid id, CancellationToken ct = default)
    {
        // The statement goes straight to the database without loading the entity, and the
        // interpolated id is sent as a parameter rather than as text in the SQL.
        await _db.Database.ExecuteSqlInterpolatedAsync($"DELETE FROM CoinTypes WHERE Id = {id}", ct);
    }
}
