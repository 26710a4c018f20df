/*
 * Code-behind for the exchange list: a row's open click passes its bound CollectionListItem to the
 * view model's Open.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using MedievalDesk.App.ViewModels;

namespace MedievalDesk.App.Views;

public partial class ExchangesView : UserControl
{
    public ExchangesView() => InitializeComponent();

    private void OnOpen(object? sender, RoutedEventArgs e)
        => ((ExchangesViewModel)DataContext!).Open((CollectionListItem)((Control)sender!).DataContext!);
}
