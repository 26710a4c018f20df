namespace MedievalDesk.Core.Licensing;

/// <summary>
/// The payload of a verified activation token.
/// </summary>
public record LicenseToken(string Email, string DeviceFingerprint, bool IsTrial, DateTime? ExpiresAt);
