/*
 * Ranks catalogue entries against one query image or an obverse and reverse pair, returning
 * matches with topN defaulting to five.
 */
namespace MedievalDesk.Core.Recognition;

public interface ICoinRecognitionService
{
    IReadOnlyList<CoinMatch> Match(string queryImagePath, IEnumerable<CoinImageEntry> catalogue, int topN = 5);

    IReadOnlyList<CoinMatch> MatchTwoSided(string obverseImagePath, string reverseImagePath, IEnumerable<CoinSidedEntry> catalogue, int topN = 5);
}
