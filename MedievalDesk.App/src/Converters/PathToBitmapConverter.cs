using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;

namespace MedievalDesk.App.Converters;

/// <summary>
/// Loads a picture from a path; a relative path is taken from the data folder, and a missing or
/// unreadable file gives no image.
/// </summary>
public class PathToBitmapConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not string path || string.IsNullOrWhiteSpace(path)) return null;
        var full = Path.IsPathRooted(path) ? path : Path.Combine(Composition.DataDir, path);
        try { return File.Exists(full) ? new Bitmap(full) : null; }
        catch (Exception) { return null; }
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
