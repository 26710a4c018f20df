namespace MedievalDesk.Core.Licensing;

/// <summary>
/// Outcome of a licence action; Message is the string-table key of what the user is told, so the
/// UI shows it in its own language.
/// </summary>
public record LicenseResult(bool Success, string Message);
