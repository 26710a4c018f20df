namespace MedievalDesk.Core.Update;

/// <summary>
/// Outcome of an update check.
/// </summary>
public record UpdateCheckResult;
