namespace MedievalDesk.Core.Recognition;

/// <summary>
/// A catalogue entry that matches a query image.
/// </summary>
public record CoinMatch;
