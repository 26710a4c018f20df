namespace MedievalDesk.Core.Recognition;

/// <summary>
/// A catalogue entry with one image for each side.
/// </summary>
public record CoinSidedEntry;
