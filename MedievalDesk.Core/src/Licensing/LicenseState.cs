namespace MedievalDesk.Core.Licensing;

/// <summary>
/// The licence as the engine last judged it.
/// </summary>
public record LicenseState(LicenseMode Mode, string? Email = null, DateTime? ExpiresAt = null)
{
    public static LicenseState Locked { get; } = new(LicenseMode.Locked);

    /// <summary>
    /// Trial and full licences unlock the figures.
    /// </summary>
    public bool IsUnlocked => Mode != LicenseMode.Locked;
}
