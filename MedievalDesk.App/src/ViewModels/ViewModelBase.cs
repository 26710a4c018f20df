using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using MedievalDesk.App.Services;
using MedievalDesk.Core;
using MedievalDesk.Core.Images;

namespace MedievalDesk.App.ViewModels;

/// <summary>
/// Base of the screens' view models, with the field parsing and picture storing the editors share.
/// </summary>
public abstract class ViewModelBase : ObservableObject
{
    /// <summary>
    /// Called when navigation comes back to this screen, so it shows what an editor changed.
    /// </summary>
    public virtual Task RefreshAsync() => Task.CompletedTask;

    /// <summary>
    /// A blank field gives null; a number that doesn't parse (comma or point as decimal mark) is
    /// reported with the field's label and gives false.
    /// </summary>
    protected static bool TryDecimal(string? text, string fieldKey, NotificationService notifications, out decimal? value)
    {
        value = null;
        if (string.IsNullOrWhiteSpace(text)) return true;
        if (decimal.TryParse(text.Trim().Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var v)) { value = v; return true; }
        notifications.Notify(L.F("EditInvalidNumber", L.T(fieldKey), text));
        return false;
    }

    /// <summary>
    /// As TryDecimal, for whole numbers such as years; a leading minus is allowed.
    /// </summary>
    protected static bool TryInt(string? text, string fieldKey, NotificationService notifications, out int? value)
    {
        value = null;
        if (string.IsNullOrWhiteSpace(text)) return true;
        if (int.TryParse(text.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var v)) { value = v; return true; }
        notifications.Notify(L.F("EditInvalidNumber", L.T(fieldKey), text));
        return false;
    }

    protected static string? Blank(string? s) => string.IsNullOrWhiteSpace(s) ? null : s.Trim();

    /// <summary>
    /// Asks for a picture of one side and copies it into the store; null when cancelled or when the
    /// file can't be read, which is reported.
    /// </summary>
    protected static async Task<StoredImage?> PickPictureAsync(ImageSide side, DialogService dialogs, IImageStorage images, NotificationService notifications)
    {
        if (await dialogs.PickImageAsync(L.T(side == ImageSide.Obverse ? "EditReplaceObverse" : "EditReplaceReverse")) is not { } path) return null;
        try { return await images.SaveCollectionImageAsync(path); }
        catch (Exception e) when (e is IOException or InvalidDataException or UnauthorizedAccessException)
        {
            notifications.Notify(L.F("NotifyImageFailed", path));
            return null;
        }
    }
}
