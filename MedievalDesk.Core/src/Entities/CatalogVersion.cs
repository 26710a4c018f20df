namespace MedievalDesk.Core.Entities;

/// <summary>
/// A release of the catalogue file.
/// </summary>
public class CatalogVersion
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Product { get; set; } = "";
    public string Version { get; set; } = "";
    public string? Languages { get; set; }
}
