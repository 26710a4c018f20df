/*
 * Formats optional year ranges in French culture, writing negative years as positive with " av.
 * J.-C.", and prefixes a mint name for coin display.
 */
using System.Globalization;

namespace MedievalDesk.App.ViewModels;

/// <summary>
/// Centralizes the date and mint formatting used by coin lists, so tables and detail pages stay
/// consistent.
/// </summary>
public static class CoinFormat
{
    private static readonly CultureInfo Fr = CultureInfo.GetCultureInfo("fr-FR");

    /// <summary>
    /// For example -250 becomes "250 av. J.-C."; zero and positive years print unchanged.
    /// </summary>
    public static string Year(int year)
        => year < 0 ? (-year).ToString(Fr) + " av. J.-C." : year.ToString(Fr);

    public static string DateRange(int? from, int? to)
    {
        if (from is null && to is null)
        {
            return "";
        }

        if (from is not null && to is not null)
        {
            return from == to
                ? Year(from.Value)
                : Year(from.Value) + " – " + Year(to.Value);
        }

        // Exactly one bound is set here, so it is shown alone.
        return Year(from ?? to!.Value);
    }

    public static string MintAndDate(string mint, int? from, int? to)
    {
        var date = DateRange(from, to);
        // When either part is blank, the other is returned alone, with no comma.
        return !string.IsNullOrWhiteSpace(mint) && !string.IsNullOrWhiteSpace(date)
            ? mint + ", " + date
            : string.IsNullOrWhiteSpace(mint) ? date : mint;
    }
}
