namespace MedievalDesk.Core.Licensing;

/// <summary>
/// The mode the UI shows, derived from the licence state.
/// </summary>
public enum LicenseMode
{
    Locked,

    Trial,

    Full,
}

public interface ILicenseEngine
{
    LicenseMode Mode { get; }
    /// <summary>
    /// Mode is the coarse view of this state.
    /// </summary>
    LicenseState State { get; }

    /// <summary>Im Hintergrund den lokalen Stand lesen, sichtbaren Modus setzen, best effort online nachziehen.</summary>
    Task InitializeAsync(CancellationToken ct = default);

    /// <summary>Synchrones Mode/State-Update; UI-Aufrufer wechselt selbst zum UI-Thread.</summary>
    void Refresh();

    /// <summary>
    /// Activation binds the key to this device for the given email address.
    /// </summary>
    Task<LicenseResult> ActivateAsync(string email, string key, CancellationToken ct = default);

    Task<LicenseResult> RequestTrialAsync(string email, CancellationToken ct = default);
    /// <summary>
    /// Checks the stored licence online.
    /// </summary>
    Task<LicenseResult> ValidateAsync(CancellationToken ct = default);
    /// <summary>
    /// Releases this device from the licence.
    /// </summary>
    Task<LicenseResult> DeactivateDeviceAsync(CancellationToken ct = default);

    /// <summary>
    /// Raised when Mode or State change; handlers may run off the UI thread.
    /// </summary>
    event EventHandler StateChanged;
}
