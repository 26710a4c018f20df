namespace MedievalDesk.Core.Licensing;

/// <summary>Verifies an activation token entirely offline against a PINNED public key.</summary>
public interface ILicenseTokenVerifier
{
    /// <summary>
    /// Verifies signature, then parses and returns the token. Returns null if the signature
    /// is invalid or the data is malformed. NEVER parse before verification.
    /// </summary>
    LicenseToken? Verify(string rawToken);

    /// <summary>
    /// Parses the token payload WITHOUT judging validity. Only for misuse history / diagnostics —
    /// never for authorization.
    /// </summary>
    LicenseToken? Peek(string rawToken);
}
