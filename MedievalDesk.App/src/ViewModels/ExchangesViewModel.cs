/*
 * Shows the collection coins that the collection service returns as for sale, as list items with a
 * count summary and an empty flag, and navigates either to the collection view or to one item's
 * edit view. Loading starts in the constructor without being awaited and runs again through
 * RefreshAsync, and each load clears Items and refills it.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MedievalDesk.Core.Collection;
using MedievalDesk.App.Services;
using Microsoft.Extensions.DependencyInjection;

namespace MedievalDesk.App.ViewModels;

public partial class ExchangesViewModel : ViewModelBase
{
    private readonly ICollectionService _collection;
    private readonly IServiceProvider _sp;
    private readonly NavigationService _navigation;

    [ObservableProperty] private bool _isEmpty;
    [ObservableProperty] private string _summary = "";

    public ObservableCollection<CollectionListItem> Items { get; } = new();

    public ExchangesViewModel(ICollectionService collection, IServiceProvider sp, NavigationService navigation)
    {
        _collection = collection;
        _sp = sp;
        _navigation = navigation;
        _ = LoadAsync();
    }

    public override Task RefreshAsync() => LoadAsync();

    private async Task LoadAsync()
    {
        var list = await _collection.GetForSaleAsync();
        Items.Clear();
        foreach (var c in list) Items.Add(new CollectionListItem(c));
        // IsEmpty and Summary are set only after Items is rebuilt, so both match the new count.
        IsEmpty = Items.Count == 0;
        Summary = $"{Items.Count} {L.T("ExForExchange")}";
    }

    [RelayCommand]
    private void OpenCollection()
    {
        _navigation.Navigate(_sp.GetRequiredService<CollectionViewModel>());
    }

    public void Open(CollectionListItem item)
    {
        // Opens the edit view for the existing coin by its Id, with null for the two other
        // arguments.
        _navigation.Navigate(CollectionCoinEditViewModel.Create(_sp, item.Id, null, null));
    }
}
