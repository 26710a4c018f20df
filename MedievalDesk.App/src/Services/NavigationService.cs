using CommunityToolkit.Mvvm.ComponentModel;
using MedievalDesk.App.ViewModels;

namespace MedievalDesk.App.Services;

/// <summary>
/// The screen the main window shows, with the screens before it for going back.
/// </summary>
public partial class NavigationService : ObservableObject
{
    private readonly Stack<ViewModelBase> _history = new();

    [ObservableProperty] private ViewModelBase? _current;

    public void Navigate(ViewModelBase viewModel)
    {
        if (Current is not null) _history.Push(Current);
        Current = viewModel;
    }

    /// <summary>
    /// Returns to the previous screen and refreshes it; does nothing on the first screen.
    /// </summary>
    public void GoBack()
    {
        if (!_history.TryPop(out var previous)) return;
        Current = previous;
        _ = previous.RefreshAsync();
    }
}
