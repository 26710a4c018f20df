namespace MedievalDesk.App.ViewModels;

/// <summary>
/// A bar of a statistics chart; Percent is the bar's width on a 0 to 100 scale.
/// </summary>
public record StatBar(string Label, string Value, double Percent);
