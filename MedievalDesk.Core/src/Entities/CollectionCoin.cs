namespace MedievalDesk.Core.Entities;

/// <summary>
/// A coin the user owns, optionally linked to a catalogue type.
/// </summary>
public class CollectionCoin
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public Guid? CoinTypeId { get; set; }
    /// <summary>
    /// Filled from the catalogue file; not mapped in the user database.
    /// </summary>
    public CoinType? CoinType { get; set; }
    public string? InventoryNumber { get; set; }
    public string? Authority { get; set; }
    public string? Denomination { get; set; }
    public string? Material { get; set; }
    public DateTime? PurchaseDate { get; set; }
    public decimal? PurchasePrice { get; set; }
    public decimal? EstimatedValue { get; set; }
    public CoinStatus Status { get; set; }

    public List<ImageAsset> Images { get; set; } = new();
    public List<ProvenanceEvent> ProvenanceEvents { get; set; } = new();
}
