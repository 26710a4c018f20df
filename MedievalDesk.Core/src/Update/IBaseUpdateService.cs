/*
 * Reports the installed version, checks for a base update, then downloads and stages it with
 * progress, or postpones it.
 */
namespace MedievalDesk.Core.Update;

using System.Threading;

public interface IBaseUpdateService
{
    string InstalledVersion { get; }

    Task<BaseUpdateInfo> CheckAsync(CancellationToken ct = default);

    Task DownloadAndStageAsync(BaseUpdateInfo info, IProgress<double> progress, CancellationToken ct = default);

    void Postpone(BaseUpdateInfo info);
}
