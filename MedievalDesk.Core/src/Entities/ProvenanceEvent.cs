namespace MedievalDesk.Core.Entities;

/// <summary>
/// One step in a coin's provenance; SortOrder keeps the chain in order.
/// </summary>
public class ProvenanceEvent
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public Guid CollectionCoinId { get; set; }
    public int SortOrder { get; set; }
    public ProvenanceEventType Type { get; set; }
    public string? Description { get; set; }
}
