/*
 * Decides from the stored activation token whether the program is unlocked, and keeps that
 * decision in State. Judge checks a token offline: it must verify, carry this device's fingerprint
 * and not be past its expiry, and every other case is Locked. The constructor judges once, so
 * State is set before any call. Later changes go through Refresh, which raises StateChanged only
 * when the judgement differs. Activation, online validation and release talk to the server client
 * first and then call Refresh.
 */
using MedievalDesk.Core.Licensing;

namespace MedievalDesk.Services.Licensing;

/// <summary>
/// Judges the stored activation token offline and keeps it current through the licence server.
/// Only a token that verifies, names this device and has not expired unlocks.
/// </summary>
public class LicenseEngine : ILicenseEngine
{
    private readonly ILicenseStore _store;
    private readonly ILicenseTokenVerifier _verifier;
    private readonly ILicenseServerClient _server;
    private readonly IDeviceFingerprintService _device;

    public LicenseEngine(ILicenseStore store, ILicenseTokenVerifier verifier, ILicenseServerClient server, IDeviceFingerprintService device)
    {
        _store = store;
        _verifier = verifier;
        _server = server;
        _device = device;
        State = Judge(_store.Load().RawToken);
    }

    public LicenseState State { get; private set; }
    public LicenseMode Mode => State.Mode;

    public event EventHandler? StateChanged;

    public async Task InitializeAsync(CancellationToken ct = default)
    {
        Refresh();
        if (_store.Load().RawToken is { } raw) await CheckOnlineAsync(raw, ct);
    }

    public void Refresh()
    {
        var state = Judge(_store.Load().RawToken);
        // The states are compared with ==, so listeners hear nothing when a reload gives an equal
        // state.
        if (state == State) return;
        State = state;
        StateChanged?.Invoke(this, EventArgs.Empty);
    }

    public async Task<LicenseResult> ActivateAsync(string email, string key, CancellationToken ct = default)
    {
        if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(key))
            return new LicenseResult(false, "LicenseCredentialsRequired");
        // Both inputs are trimmed before they reach the server, so " ABCD-1234 " is sent as
        // ABCD-1234.
        var answer = await _server.ActivateAsync(email.Trim(), key.Trim(), _device.Fingerprint(), ct);
        if (!answer.Success || answer.RawToken is null)
            return new LicenseResult(false, "LicenseServerRefused");
        // A token the server returns is judged locally before it is stored, so one that fails
        // verification or names another device never reaches the store.
        if (Judge(answer.RawToken).Mode == LicenseMode.Locked)
            return new LicenseResult(false, "LicenseTokenUnverified");
        _store.Save(new StoredLicense(answer.RawToken));
        Refresh();
        return new LicenseResult(true, "LicenseActivated");
    }

    /// <summary>
    /// The server gives no answer to a trial request; the trial key arrives by e-mail.
    /// </summary>
    public async Task<LicenseResult> RequestTrialAsync(string email, CancellationToken ct = default)
    {
        if (string.IsNullOrWhiteSpace(email)) return new LicenseResult(false, "LicenseEmailRequired");
        await _server.RequestTrialAsync(email.Trim(), ct);
        return new LicenseResult(true, "LicenseTrialRequested");
    }

    public async Task<LicenseResult> ValidateAsync(CancellationToken ct = default)
    {
        if (_store.Load().RawToken is not { } raw) return new LicenseResult(false, "LicenseNoneStored");
        return await CheckOnlineAsync(raw, ct);
    }

    public async Task<LicenseResult> DeactivateDeviceAsync(CancellationToken ct = default)
    {
        if (_store.Load().RawToken is { } raw) await _server.DeactivateAsync(raw, ct);
        // The store is cleared whether or not a token was there, and the result reports success in
        // either case.
        _store.Clear();
        Refresh();
        return new LicenseResult(true, "LicenseDeviceReleased");
    }

    /// <summary>
    /// An unreachable server leaves the local judgement in place; a refusal clears the token.
    /// </summary>
    private async Task<LicenseResult> CheckOnlineAsync(string raw, CancellationToken ct)
    {
        var answer = await _server.ValidateAsync(raw, ct);
        // When the server can't be reached, the stored token stays and the answer repeats the
        // current offline judgement.
        if (!answer.Reached) return new LicenseResult(State.IsUnlocked, "LicenseServerUnreachable");
        if (!answer.Valid) _store.Clear();
        Refresh();
        return new LicenseResult(State.IsUnlocked, answer.Valid ? "LicenseValid" : "LicenseRefused");
    }

    private LicenseState Judge(string? raw)
    {
        var token = string.IsNullOrWhiteSpace(raw) ? null : _verifier.Verify(raw);
        // A token without ExpiresAt never expires. The end is compared with UTC now, so a token
        // that ended a second ago locks.
        if (token is null || token.DeviceFingerprint != _device.Fingerprint()
            || token.ExpiresAt is { } end && end < DateTime.UtcNow)
            return LicenseState.Locked;
        return new LicenseState(token.IsTrial ? LicenseMode.Trial : LicenseMode.Full, token.Email, token.ExpiresAt);
    }
}
