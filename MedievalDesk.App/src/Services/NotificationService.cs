using CommunityToolkit.Mvvm.ComponentModel;

namespace MedievalDesk.App.Services;

/// <summary>
/// A short message shown at the foot of the main window.
/// </summary>
public partial class NotificationService : ObservableObject
{
    [ObservableProperty] private string? _message;

    public void Notify(string message) => Message = message;
}
