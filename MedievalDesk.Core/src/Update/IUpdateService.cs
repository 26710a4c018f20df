namespace MedievalDesk.Core.Update;

/// <summary>Update client. HTTPS is the transport; SHA-256 is the update's own safety.</summary>
public interface IUpdateService
{
    /// <summary>Fetches the manifest and compares versions. Network/parse failure returns UpToDate — an unreachable
    /// server must never lock anyone out of their app.</summary>
    Task<UpdateCheckResult> CheckForUpdateAsync(CancellationToken cancellationToken = default);

    /// <summary>Downloads the installer to a .download partial, verifies its SHA-256, then renames into place.
    /// Returns false if the hash doesn't match (partial discarded).</summary>
    Task<bool> DownloadAndVerifyAsync(
        UpdateManifest manifest,
        string destinationPath,
        IProgress<double>? progress = null,
        CancellationToken cancellationToken = default);
}
