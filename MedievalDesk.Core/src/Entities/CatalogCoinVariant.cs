namespace MedievalDesk.Core.Entities;

/// <summary>
/// A variant of a catalogue coin type, such as another mint or legend.
/// </summary>
public class CatalogCoinVariant
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public Guid CoinTypeId { get; set; }
    public CoinType? CoinType { get; set; }
    public string VariantCode { get; set; } = "";
    public string? MintName { get; set; }
    public decimal? WeightGrams { get; set; }
    public int? StartYear { get; set; }
    public int? EndYear { get; set; }
    public string? ObverseLegend { get; set; }
    public string? ReverseLegend { get; set; }
    public string? EmissionNameFr { get; set; }
    public string? EmissionNameEn { get; set; }
    public string? References { get; set; }
    public VerificationStatus VerificationStatus { get; set; }
}
