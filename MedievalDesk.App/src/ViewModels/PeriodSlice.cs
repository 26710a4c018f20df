namespace MedievalDesk.App.ViewModels;

/// <summary>
/// A period's share of the collection, with its chart colour.
/// </summary>
public record PeriodSlice(string Label, int Count, double Percent, string Color);
