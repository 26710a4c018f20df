namespace MedievalDesk.Core.Update;

/// <summary>
/// The update manifest.
/// </summary>
public record UpdateManifest;
