using MedievalDesk.Core.Entities;
using MedievalDesk.Core.Search;
using MedievalDesk.Data;
using Microsoft.EntityFrameworkCore;

namespace MedievalDesk.Services.Search;

/// <summary>
/// Full-text search over the catalogue through the FTS5 table CoinTypeSearch, with a LIKE search
/// where that table is missing.
/// </summary>
public class SearchService : ISearchService
{
    private const string Columns = "CatalogCode, Authority, Ruler, Dynasty, HistoricalEntity, Denomination, Material, Mint, ObverseLegend, ReverseLegend, ReferencePrimary";

    private readonly CatalogDbContext _db;
    public SearchService(CatalogDbContext db) { _db = db; }

    /// <summary>
    /// Creates CoinTypeSearch with the triggers that keep it current, and fills it from the types
    /// already there. Does nothing when the table exists.
    /// </summary>
    public static void EnsureIndex(CatalogDbContext db)
    {
        if (HasIndex(db)) return;
        var values = string.Join(", ", Columns.Split(", ").Select(c => "new." + c));
        // Column names only: the statements take no values.
        var sql = $"""
            CREATE VIRTUAL TABLE CoinTypeSearch USING fts5(Id UNINDEXED, {Columns});
            CREATE TRIGGER CoinTypes_ai AFTER INSERT ON CoinTypes BEGIN
                INSERT INTO CoinTypeSearch(Id, {Columns}) VALUES (new.Id, {values}); END;
            CREATE TRIGGER CoinTypes_ad AFTER DELETE ON CoinTypes BEGIN
                DELETE FROM CoinTypeSearch WHERE Id = old.Id; END;
            CREATE TRIGGER CoinTypes_au AFTER UPDATE ON CoinTypes BEGIN
                DELETE FROM CoinTypeSearch WHERE Id = old.Id;
                INSERT INTO CoinTypeSearch(Id, {Columns}) VALUES (new.Id, {values}); END;
            INSERT INTO CoinTypeSearch(Id, {Columns}) SELECT Id, {Columns} FROM CoinTypes;
            """;
        db.Database.ExecuteSqlRaw(sql);
    }

    private static bool HasIndex(CatalogDbContext db)
        => db.Database.SqlQuery<int>($"SELECT COUNT(*) AS Value FROM sqlite_master WHERE name = 'CoinTypeSearch'").AsEnumerable().First() > 0;

    public async Task<IReadOnlyList<CoinType>> SearchCoinTypesAsync(string query, int limit = 50, int offset = 0, CancellationToken ct = default)
    {
        // Each word must match; quotes are dropped so input never breaks the FTS syntax.
        var words = (query ?? "").Replace("\"", " ").Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (words.Length == 0) return Array.Empty<CoinType>();

        if (!HasIndex(_db)) return await LikeAsync(words, limit, offset, ct);

        // Every word is a prefix, so "gros tour" finds "Gros tournois".
        var match = string.Join(" ", words.Select(w => $"\"{w}\"*"));
        var ids = await _db.Database
            .SqlQuery<Guid>($"SELECT Id AS Value FROM CoinTypeSearch WHERE CoinTypeSearch MATCH {match} ORDER BY rank LIMIT {limit} OFFSET {offset}")
            .ToListAsync(ct);
        var types = await _db.CoinTypes.AsNoTracking().Include(t => t.Images)
            .Where(t => ids.Contains(t.Id)).ToListAsync(ct);
        // Keeps the ranking of the index.
        return types.OrderBy(t => ids.IndexOf(t.Id)).ToList();
    }

    private async Task<IReadOnlyList<CoinType>> LikeAsync(string[] words, int limit, int offset, CancellationToken ct)
    {
        IQueryable<CoinType> q = _db.CoinTypes.AsNoTracking().Include(t => t.Images);
        foreach (var word in words)
        {
            var p = $"%{word}%";
            q = q.Where(t => EF.Functions.Like(t.CatalogCode, p) || EF.Functions.Like(t.Authority, p)
                || EF.Functions.Like(t.Ruler, p) || EF.Functions.Like(t.Dynasty, p)
                || EF.Functions.Like(t.HistoricalEntity, p) || EF.Functions.Like(t.Denomination, p)
                || EF.Functions.Like(t.Material, p) || EF.Functions.Like(t.Mint, p)
                || EF.Functions.Like(t.ObverseLegend, p) || EF.Functions.Like(t.ReverseLegend, p)
                || EF.Functions.Like(t.ReferencePrimary, p));
        }
        return await q.OrderBy(t => t.Authority).ThenBy(t => t.Denomination).ThenBy(t => t.Id).Skip(offset).Take(limit).ToListAsync(ct);
    }
}
