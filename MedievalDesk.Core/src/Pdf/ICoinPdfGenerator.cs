/*
 * Writes PDFs to a target path: a single collection coin, a single coin type, or a report over
 * many collection coins.
 */
using MedievalDesk.Core.Entities;

namespace MedievalDesk.Core.Pdf;

public interface ICoinPdfGenerator
{
    Task GenerateCollectionCoinAsync(CollectionCoin coin, string targetPath, CancellationToken ct = default);
    Task GenerateCoinTypeAsync(CoinType type, string targetPath, CancellationToken ct = default);
    Task GenerateCollectionReportAsync(IReadOnlyList<CollectionCoin> coins, string targetPath, CancellationToken ct = default);
}
