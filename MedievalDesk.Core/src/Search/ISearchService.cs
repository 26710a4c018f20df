using MedievalDesk.Core.Entities;

namespace MedievalDesk.Core.Search;

/// <summary>
/// Full-text search over coin types.
/// </summary>
public interface ISearchService
{
    /// <summary>
    /// Searches coin types via SQLite FTS5 (with a LIKE fallback inside infra if FTS is missing).
    /// Empty query returns an empty result.
    /// </summary>
    Task<IReadOnlyList<CoinType>> SearchCoinTypesAsync(string query, int limit = 50, int offset = 0, CancellationToken ct = default);
}
