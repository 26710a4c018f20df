namespace MedievalDesk.Core.Entities;

/// <summary>
/// A dated estimate of a collection coin's value; a table of the database before the split.
/// </summary>
public class ValuationEntry
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public Guid CollectionCoinId { get; set; }
    public DateTime Date { get; set; }
    public decimal Value { get; set; }
}
