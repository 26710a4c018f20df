using MedievalDesk.Core.Entities;

namespace MedievalDesk.Core.Collection;

/// <summary>
/// Owned collection coins, including images, provenance and sale status.
/// </summary>
public interface ICollectionService
{
    Task<IReadOnlyList<CollectionCoin>> GetAllAsync(CancellationToken ct = default);
    Task<CollectionCoin?> GetByIdAsync(Guid id, CancellationToken ct = default);
    /// <summary>
    /// Returns the id of the stored coin.
    /// </summary>
    Task<Guid> AddAsync(CollectionCoin coin, CancellationToken ct = default);
    Task UpdateAsync(CollectionCoin coin, CancellationToken ct = default);
    Task DeleteAsync(Guid id, CancellationToken ct = default);

    /// <summary>
    /// Replaces a coin's image: removes the old asset (and its local file, if ours) and
    /// links the new one.
    /// </summary>
    Task ReplaceImageAsync(Guid coinId, ImageAsset image, CancellationToken ct = default);

    /// <summary>Replaces the whole provenance chain (order = list order).</summary>
    Task SetProvenanceAsync(Guid coinId, IEnumerable<ProvenanceEvent> events, CancellationToken ct = default);

    /// <summary>
    /// Null when no inventory number can be suggested.
    /// </summary>
    Task<string?> SuggestInventoryNumberAsync(CancellationToken ct = default);

    /// <summary>
    /// Only coins that have provenance entries.
    /// </summary>
    Task<IReadOnlyList<CollectionCoin>> GetWithProvenanceAsync(CancellationToken ct = default);
    /// <summary>
    /// Only coins offered for sale.
    /// </summary>
    Task<IReadOnlyList<CollectionCoin>> GetForSaleAsync(CancellationToken ct = default);
}
