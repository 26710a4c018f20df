namespace MedievalDesk.Core.Export;

/// <summary>
/// CSV export of the owned collection.
/// </summary>
public interface IExportService
{
    /// <summary>Exports the full collection (incl. type reference) as CSV to <paramref name="targetPath"/>.</summary>
    Task ExportCollectionCsvAsync(string targetPath, CancellationToken ct = default);
}
