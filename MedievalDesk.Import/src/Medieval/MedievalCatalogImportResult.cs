using MedievalDesk.Core.Entities;

namespace MedievalDesk.Import.Medieval;

/// <summary>Résultat d'un import en mémoire : entités + rapport.</summary>
public sealed class MedievalCatalogImportResult
{
    /// <summary>
    /// Types and Variants hold only accepted rows; each variant is also in its parent's Variants.
    /// </summary>
    public MedievalCatalogImportReport Report { get; } = new();
    public List<CoinType> Types { get; } = new();
    public List<CatalogCoinVariant> Variants { get; } = new();
}
