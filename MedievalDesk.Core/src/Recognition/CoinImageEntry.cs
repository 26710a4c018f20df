namespace MedievalDesk.Core.Recognition;

/// <summary>
/// A catalogue image to match against.
/// </summary>
public record CoinImageEntry;
