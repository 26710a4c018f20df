namespace MedievalDesk.Core.Licensing;

/// <summary>
/// Best-Effort Online-Kanal. Niemals eine Exception nach außen: jeder Fehler wird als
/// TimedOut/ServerError zurückgegeben (App überlebt Offline & Server-Ausfall).
/// </summary>
public interface ILicenseServerClient
{
    /// <summary>
    /// The device fingerprint binds the activation to this machine.
    /// </summary>
    Task<ServerActivation> ActivateAsync(string email, string key, string deviceFingerprint, CancellationToken ct = default);
    /// <summary>
    /// Works on the raw stored token, not a parsed one.
    /// </summary>
    Task<ServerValidation> ValidateAsync(string rawToken, CancellationToken ct = default);
    Task DeactivateAsync(string rawToken, CancellationToken ct = default);

    /// <summary>
    /// Returns no result, so callers cannot tell if the trial request arrived.
    /// </summary>
    Task RequestTrialAsync(string email, CancellationToken ct = default);
}
