/*
 * Computes, on each read, the text and picture a list row shows for one owned coin, using its
 * linked catalogue type's values wherever the coin's own are blank.
 */
using MedievalDesk.App.Services;
using MedievalDesk.Core;
using MedievalDesk.Core.Entities;

namespace MedievalDesk.App.ViewModels;

/// <summary>
/// A row of the collection and exchange lists; the coin's own values come before its type's.
/// </summary>
public record CollectionListItem(CollectionCoin Coin)
{
    public Guid Id => Coin.Id;
    public string InventoryNumber => Coin.InventoryNumber ?? "";
    /// <summary>
    /// First skips null and whitespace, so the order coin authority, then type ruler, then type
    /// authority picks the first filled one, with the unknown-authority key as the last resort.
    /// </summary>
    public string Title => CatalogTerms.Authority(First(Coin.Authority, Coin.CoinType?.Ruler, Coin.CoinType?.Authority) ?? L.T("CatUnknownAuthority"));
    public string Subtitle => string.Join(" — ", new[]
    {
        CatalogTerms.Denomination(First(Coin.Denomination, Coin.CoinType?.Denomination) ?? ""),
        CatalogTerms.Material(First(Coin.Material, Coin.CoinType?.Material) ?? ""),
        CoinFormat.DateRange(Coin.CoinType?.DateFrom, Coin.CoinType?.DateTo)
    }.Where(s => !string.IsNullOrWhiteSpace(s)));
    public string Status => L.T("Status" + Coin.Status);
    /// <summary>
    /// The coin's obverse comes first, then any of its pictures, then the type's first picture; a
    /// coin with only a reverse shows that reverse.
    /// </summary>
    public string? ImagePath => (Coin.Images.FirstOrDefault(i => i.Side == ImageSide.Obverse) ?? Coin.Images.FirstOrDefault())?.LocalPath
        ?? Coin.CoinType?.Images.FirstOrDefault()?.LocalPath;

    private static string? First(params string?[] values) => values.FirstOrDefault(v => !string.IsNullOrWhiteSpace(v));
}
