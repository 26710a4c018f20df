namespace MedievalDesk.Core.Settings;

/// <summary>
/// The user settings.
/// </summary>
public record AppSettings;
