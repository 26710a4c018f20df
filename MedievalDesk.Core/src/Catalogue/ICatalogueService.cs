/*
 * Declares the catalogue contract over CoinType entries: counting and paging under an optional
 * CatalogueFilter, distinct value lists for filter choices and search suggestions, related-type
 * lookup by culture, authority and tribe, and single-type read, update, image and delete
 * operations. CountAsync and GetPageAsync take the same filter, so a caller can pair a total with
 * skip/take pages; for example, skip 40 with take 20 asks for the third page of twenty.
 */
using MedievalDesk.Core.Entities;

namespace MedievalDesk.Core.Catalogue;

/// <summary>
/// Every criterion is nullable and defaults to null, so new CatalogueFilter() leaves all of them
/// unset.
/// </summary>
public record CatalogueFilter(
    CoinCulture? Culture = null,
    string? Material = null,
    string? Denomination = null,
    string? Authority = null,
    string? Period = null,
    AuthorityType? AuthorityType = null,
    string? HistoricalEntity = null,
    string? Dynasty = null,
    VerificationStatus? VerificationStatus = null,
    string? ModernTerritory = null,
    string? Ruler = null,
    int? CenturyFromYear = null,
    int? CenturyToYear = null
);

public interface ICatalogueService
{
    Task<int> CountAsync(CatalogueFilter? filter = null, CancellationToken ct = default);
    Task<IReadOnlyList<CoinType>> GetPageAsync(int skip, int take, CatalogueFilter? filter = null, CancellationToken ct = default);

    Task<IReadOnlyList<string>> GetMaterialsAsync(CancellationToken ct = default);
    Task<IReadOnlyList<string>> GetDenominationsAsync(CancellationToken ct = default);
    Task<IReadOnlyList<string>> GetHistoricalEntitiesAsync(CancellationToken ct = default);
    Task<IReadOnlyList<string>> GetDynastiesAsync(CancellationToken ct = default);
    Task<IReadOnlyList<string>> GetTerritoriesAsync(CancellationToken ct = default);
    Task<IReadOnlyList<string>> GetRulersAsync(CancellationToken ct = default);
    Task<IReadOnlyList<string>> GetAuthoritiesAsync(CancellationToken ct = default);
    Task<IReadOnlyList<string>> GetSearchSuggestionsAsync(CancellationToken ct = default);

    /// <summary>
    /// limit defaults to 12; excludeId lets the caller leave out the type it already shows.
    /// </summary>
    Task<IReadOnlyList<CoinType>> GetRelatedTypesAsync(Guid excludeId, CoinCulture culture, string authority, string tribe, int limit = 12, CancellationToken ct = default);
    /// <summary>
    /// Takes the same culture, authority and tribe key as GetRelatedTypesAsync, giving the group
    /// size without loading entries.
    /// </summary>
    Task<int> CountGroupAsync(CoinCulture culture, string authority, string tribe, CancellationToken ct = default);

    Task<CoinType?> GetByIdAsync(Guid id, CancellationToken ct = default);
    Task UpdateTypeAsync(CoinType type, CancellationToken ct = default);
    Task SetTypeImageAsync(Guid typeId, ImageSide side, ImageAsset image, CancellationToken ct = default);
    Task DeleteTypeAsync(Guid id, CancellationToken ct = default);
}
