namespace MedievalDesk.Core.Licensing;

/// <summary>
/// The raw activation token as stored on disk; null when none is stored.
/// </summary>
public record StoredLicense(string? RawToken)
{
    public static StoredLicense Empty { get; } = new((string?)null);
}
