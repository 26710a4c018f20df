namespace MedievalDesk.Core.Entities;

/// <summary>
/// A reference number of a coin type in a printed catalogue.
/// </summary>
public class CoinReference
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public Guid CoinTypeId { get; set; }
    public CoinType? CoinType { get; set; }
    public string Catalogue { get; set; } = "";
    public string Reference { get; set; } = "";
}
