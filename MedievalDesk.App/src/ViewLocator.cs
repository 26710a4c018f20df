using Avalonia.Controls;
using Avalonia.Controls.Templates;
using MedievalDesk.App.ViewModels;

namespace MedievalDesk.App;

/// <summary>
/// Shows a view model through the view of the same name: XViewModel through XView.
/// </summary>
public class ViewLocator : IDataTemplate
{
    public Control? Build(object? data)
    {
        var name = data!.GetType().FullName!.Replace(".ViewModels.", ".Views.").Replace("ViewModel", "View");
        return Type.GetType(name) is { } type
            ? (Control)Activator.CreateInstance(type)!
            : new TextBlock { Text = name };
    }

    public bool Match(object? data) => data is ViewModelBase;
}
