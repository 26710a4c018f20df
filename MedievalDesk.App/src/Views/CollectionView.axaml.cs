/*
 * Code-behind for the collection list: a row's open click passes that row's bound item to the view
 * model's Open.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using MedievalDesk.App.ViewModels;

namespace MedievalDesk.App.Views;

public partial class CollectionView : UserControl
{
    public CollectionView() => InitializeComponent();

    private void OnOpen(object? sender, RoutedEventArgs e)
        => ((CollectionViewModel)DataContext!).Open((CollectionListItem)((Control)sender!).DataContext!);
}
