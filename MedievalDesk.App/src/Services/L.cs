using System.Globalization;
using DeskSuite.Localization;

namespace MedievalDesk.App.Services;

/// <summary>
/// Short access to the string table in the current UI language.
/// </summary>
public static class L
{
    static L()
    {
        Localizer.Current.AddStrings("fr", Strings.French);
        Localizer.Current.AddStrings("en", Strings.English);
    }

    /// <summary>
    /// English when the UI culture is English; every other language shows French.
    /// </summary>
    public static bool IsEnglish => Localizer.Current.Culture.TwoLetterISOLanguageName == "en";

    public static string T(string key) => Localizer.Current[key];

    public static string F(string key, params object?[] args) => string.Format(CultureInfo.CurrentCulture, T(key), args);
}
