// Stand-in for the maker's localisation library (DeskSuite.Localization), which is not served:
// the current culture and string tables registered by the program.
using System.Globalization;

namespace DeskSuite.Localization;

/// <summary>
/// Looks strings up in the table of the current culture's language, falling back to French.
/// </summary>
public sealed class Localizer
{
    private readonly Dictionary<string, IReadOnlyDictionary<string, string>> _tables = new(StringComparer.OrdinalIgnoreCase);

    public static Localizer Current { get; } = new();

    public CultureInfo Culture { get; set; } = CultureInfo.CurrentUICulture;

    /// <summary>
    /// Registers the strings of a two-letter language such as "fr" or "en".
    /// </summary>
    public void AddStrings(string language, IReadOnlyDictionary<string, string> strings) => _tables[language] = strings;

    /// <summary>
    /// A key missing from both tables is returned as it is.
    /// </summary>
    public string this[string key]
        => Find(Culture.TwoLetterISOLanguageName, key) ?? Find("fr", key) ?? key;

    private string? Find(string language, string key)
        => _tables.TryGetValue(language, out var table) && table.TryGetValue(key, out var value) ? value : null;
}
