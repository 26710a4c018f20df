namespace MedievalDesk.Core;

/// <summary>
/// Maps a date onto the early, high or late medieval period.
/// </summary>
public static class MedievalPeriods
{
    public const int HighStart = 987;    // end of the Carolingian period
    public const int LateStart = 1328;   // end of the direct Capetians

    public static MedievalPeriod Classify(int? dateFrom, int? dateTo = null)
    {
        // The start year takes priority, and the end year is used only when the start is missing.
        var year = dateFrom ?? dateTo;
        if (year is null) return MedievalPeriod.Unknown;
        // The boundary years fall into the later period: 987 is High and 1328 is Late.
        return year < HighStart ? MedievalPeriod.Early
            : year < LateStart ? MedievalPeriod.High
            : MedievalPeriod.Late;
    }
}
