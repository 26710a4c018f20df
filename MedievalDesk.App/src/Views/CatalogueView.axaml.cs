/*
 * Code-behind for the catalogue screen: each card button's click takes the coin type item bound to
 * that button and passes it to the matching view-model action, awaited inside an async void
 * handler.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using MedievalDesk.App.ViewModels;

namespace MedievalDesk.App.Views;

public partial class CatalogueView : UserControl
{
    public CatalogueView() => InitializeComponent();

    private CatalogueViewModel Vm => (CatalogueViewModel)DataContext!;

    private static CoinTypeListItem ItemOf(object? sender) => (CoinTypeListItem)((Control)sender!).DataContext!;

    private async void OnCardClick(object? sender, RoutedEventArgs e) => await Vm.SelectAsync(ItemOf(sender));

    private async void OnWishlistClick(object? sender, RoutedEventArgs e) => await Vm.ToggleWishlistAsync(ItemOf(sender));

    private async void OnDeleteClick(object? sender, RoutedEventArgs e) => await Vm.DeleteTypeAsync(ItemOf(sender));
}
