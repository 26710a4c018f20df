// Stand-in for the maker's Avalonia markup extension {l:T Key} (DeskSuite.Localization.Avalonia),
// which is not served: it gives the key's text in the current culture.
using Avalonia.Markup.Xaml;

namespace DeskSuite.Localization.Avalonia;

/// <summary>
/// Markup extension giving the localised text of a key.
/// </summary>
public class T : MarkupExtension
{
    public T(string key) { Key = key; }

    public string Key { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider) => Localizer.Current[Key];
}
