namespace MedievalDesk.Core.Entities;

/// <summary>
/// A record fetched from an outside provider.
/// </summary>
public class SourceRecord
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Provider { get; set; } = "";
    public string? ExternalId { get; set; }
}
