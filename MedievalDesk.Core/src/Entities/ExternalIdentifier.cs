namespace MedievalDesk.Core.Entities;

/// <summary>
/// An identifier of a coin type in an outside scheme.
/// </summary>
public class ExternalIdentifier
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public Guid CoinTypeId { get; set; }
    public CoinType? CoinType { get; set; }
    public string Scheme { get; set; } = "";
    public string Value { get; set; } = "";
}
