namespace MedievalDesk.Core.Licensing;

/// <summary>
/// The server's answer to a validation; Reached is false when it could not be asked.
/// </summary>
public record ServerValidation(bool Reached, bool Valid);
