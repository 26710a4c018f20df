// Stand-in for the maker's licence server client, which can't be had: it refuses every call and
// never throws, so the licence engine stays locked.
using MedievalDesk.Core.Licensing;

namespace MedievalDesk.Stubs.Licensing;

/// <summary>
/// Refuses every activation and validation.
/// </summary>
public class LicenseServerClient : ILicenseServerClient
{
    public Task<ServerActivation> ActivateAsync(string email, string key, string deviceFingerprint, CancellationToken ct = default)
        => Task.FromResult(new ServerActivation(false, null));

    public Task<ServerValidation> ValidateAsync(string rawToken, CancellationToken ct = default)
        => Task.FromResult(new ServerValidation(true, false));

    public Task DeactivateAsync(string rawToken, CancellationToken ct = default) => Task.CompletedTask;

    public Task RequestTrialAsync(string email, CancellationToken ct = default) => Task.CompletedTask;
}
