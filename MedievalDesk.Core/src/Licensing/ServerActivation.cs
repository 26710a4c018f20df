namespace MedievalDesk.Core.Licensing;

/// <summary>
/// The server's answer to an activation; RawToken is set only on success.
/// </summary>
public record ServerActivation(bool Success, string? RawToken);
