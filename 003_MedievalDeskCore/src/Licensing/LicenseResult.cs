namespace MedievalDesk.Core.Licensing;

/// <summary>
/// Outcome of a licence action, with a message for the user.
/// </summary>
public record LicenseResult(bool Success, string Message);
