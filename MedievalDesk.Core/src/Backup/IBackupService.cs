namespace MedievalDesk.Core.Backup;

/// <summary>
/// Backups of the database and images as ZIP snapshots.
/// </summary>
public interface IBackupService
{
    /// <summary>Erstellt einen ZIP-Backup-Snapshot (DB + Bilder) unter dem Backup-Ordner.</summary>
    Task<string> CreateBackupAsync(CancellationToken ct = default);

    /// <summary>
    /// Null when no backup is known.
    /// </summary>
    DateTime? LastBackupAt();

    /// <summary>Manuelle Wiederherstellung: entpackt einen Snapshot ersetzend.</summary>
    Task RestoreAsync(string zipPath, CancellationToken ct = default);
}
