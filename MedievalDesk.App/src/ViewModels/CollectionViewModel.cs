/*
 * Lists the owned coins from the collection service as rows, keeps an empty flag and a count
 * summary for the screen, and hands a chosen or new coin to the coin editor through navigation.
 * Loading starts in the constructor, and RefreshAsync reloads the same way when navigation returns
 * to this screen.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MedievalDesk.App.Services;
using MedievalDesk.Core.Collection;

namespace MedievalDesk.App.ViewModels;

/// <summary>
/// The owned coins; a coin opens in the coin editor.
/// </summary>
public partial class CollectionViewModel : ViewModelBase
{
    private readonly ICollectionService _collection;
    private readonly IServiceProvider _sp;
    private readonly NavigationService _navigation;

    [ObservableProperty] private bool _isEmpty;
    [ObservableProperty] private string _summary = "";

    public ObservableCollection<CollectionListItem> Items { get; } = new();

    public CollectionViewModel(ICollectionService collection, IServiceProvider sp, NavigationService navigation)
    {
        _collection = collection;
        _sp = sp;
        _navigation = navigation;
        // A constructor cannot await, so the task is kept; code that needs the rows awaits Loaded.
        Loaded = LoadAsync();
    }

    /// <summary>
    /// Completes when the first load is done.
    /// </summary>
    public Task Loaded { get; }

    public override Task RefreshAsync() => LoadAsync();

    private async Task LoadAsync()
    {
        var coins = await _collection.GetAllAsync();
        // The rows are cleared only after the fetch completes, so the old list stays visible while
        // loading.
        Items.Clear();
        foreach (var c in coins) Items.Add(new CollectionListItem(c));
        IsEmpty = Items.Count == 0;
        Summary = L.F("ColCoinsCount", Items.Count);
    }

    public void Open(CollectionListItem item)
        => _navigation.Navigate(CollectionCoinEditViewModel.Create(_sp, item.Id, null, null));

    [RelayCommand]
    private void Add() => _navigation.Navigate(CollectionCoinEditViewModel.Create(_sp, null, null, null));
}
