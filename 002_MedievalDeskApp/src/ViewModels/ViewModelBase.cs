using CommunityToolkit.Mvvm.ComponentModel;

namespace MedievalDesk.App.ViewModels;

/// <summary>
/// Base of the screens' view models.
/// </summary>
public abstract class ViewModelBase : ObservableObject
{
    /// <summary>
    /// Called when navigation comes back to this screen, so it shows what an editor changed.
    /// </summary>
    public virtual Task RefreshAsync() => Task.CompletedTask;
}
