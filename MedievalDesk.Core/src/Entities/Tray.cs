namespace MedievalDesk.Core.Entities;

/// <summary>
/// A storage tray: a grid of rows times columns positions.
/// </summary>
public class Tray
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Name { get; set; } = "";
    public int Rows { get; set; }
    public int Columns { get; set; }
    public string? Location { get; set; }
}
