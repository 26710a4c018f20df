namespace MedievalDesk.Core.Images;

/// <summary>
/// A stored picture: its path relative to the data folder and its pixel size.
/// </summary>
public record StoredImage(string LocalPath, int Width, int Height);
