/*
 * Holds one owned coin as editable text and saves it through the collection service. Create builds
 * the view model by hand from the provider and starts LoadAsync. LoadAsync either copies an
 * existing coin or prepares a new one, filling a suggested inventory number, fields from a linked
 * type, and an identification result on top of those. Picked pictures are kept in _newImages by
 * side and attached only after the coin is added or updated. Save, Delete and Cancel all finish
 * with NavigationService.GoBack.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MedievalDesk.App.Services;
using MedievalDesk.Core;
using MedievalDesk.Core.Catalogue;
using MedievalDesk.Core.Collection;
using MedievalDesk.Core.Entities;
using MedievalDesk.Core.Images;
using MedievalDesk.Core.Vision;
using Microsoft.Extensions.DependencyInjection;

namespace MedievalDesk.App.ViewModels;

/// <summary>
/// Edits an owned coin, or a new one that may be linked to a catalogue type. Photos picked here
/// are stored and attached when the coin is saved.
/// </summary>
public partial class CollectionCoinEditViewModel : ViewModelBase
{
    private readonly ICollectionService _collection;
    private readonly ICatalogueService _catalogue;
    private readonly IImageStorage _images;
    private readonly NavigationService _navigation;
    private readonly DialogService _dialogs;
    private readonly NotificationService _notifications;
    /// <summary>
    /// Holds one pending picture per side, so picking the same side twice keeps only the last.
    /// </summary>
    private readonly Dictionary<ImageSide, StoredImage> _newImages = new();
    /// <summary>
    /// Starts as a fresh coin until LoadAsync swaps in an existing one. SaveAsync adds or updates
    /// this same instance.
    /// </summary>
    private CollectionCoin _coin = new();

    [ObservableProperty] private bool _isNew;
    [ObservableProperty] private string _typeTitle = "";
    [ObservableProperty] private string? _inventoryNumber;
    [ObservableProperty] private string? _authority;
    [ObservableProperty] private string? _denomination;
    [ObservableProperty] private string? _material;
    [ObservableProperty] private string? _purchaseDateText;
    [ObservableProperty] private string? _purchasePriceText;
    [ObservableProperty] private string? _estimatedValueText;
    [ObservableProperty] private int _statusIndex;
    [ObservableProperty] private string? _obverseImagePath;
    [ObservableProperty] private string? _reverseImagePath;

    /// <summary>
    /// The labels of the statuses, in CoinStatus order, so StatusIndex is the status.
    /// </summary>
    public IReadOnlyList<string> StatusOptions { get; } = Enum.GetValues<CoinStatus>().Select(s => L.T("Status" + s)).ToList();

    /// <summary>
    /// The constructor is private: instances come from Create, which also sets Loaded.
    /// </summary>
    private CollectionCoinEditViewModel(ICollectionService collection, ICatalogueService catalogue, IImageStorage images,
        NavigationService navigation, DialogService dialogs, NotificationService notifications)
    {
        _collection = collection;
        _catalogue = catalogue;
        _images = images;
        _navigation = navigation;
        _dialogs = dialogs;
        _notifications = notifications;
    }

    /// <summary>
    /// Completes when the coin, or the new coin's type and number, are loaded.
    /// </summary>
    public Task Loaded { get; private set; } = Task.CompletedTask;

    /// <summary>
    /// An existing coin when coinId is given; else a new coin, linked to typeId when given and
    /// pre-filled from an identification when one is given.
    /// </summary>
    public static CollectionCoinEditViewModel Create(IServiceProvider sp, Guid? coinId, Guid? typeId, VisionResult? identified)
    {
        var vm = new CollectionCoinEditViewModel(sp.GetRequiredService<ICollectionService>(), sp.GetRequiredService<ICatalogueService>(),
            sp.GetRequiredService<IImageStorage>(), sp.GetRequiredService<NavigationService>(),
            sp.GetRequiredService<DialogService>(), sp.GetRequiredService<NotificationService>());
        vm.Loaded = vm.LoadAsync(coinId, typeId, identified);
        return vm;
    }

    private async Task LoadAsync(Guid? coinId, Guid? typeId, VisionResult? identified)
    {
        // Decided from the argument alone, before the lookup runs.
        IsNew = coinId is null;
        // An existing coin fills the fields and returns early, so the type and identification
        // arguments are ignored in that case.
        if (coinId is { } id && await _collection.GetByIdAsync(id) is { } existing)
        {
            _coin = existing;
            InventoryNumber = existing.InventoryNumber;
            Authority = existing.Authority;
            Denomination = existing.Denomination;
            Material = existing.Material;
            PurchaseDateText = existing.PurchaseDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            PurchasePriceText = existing.PurchasePrice?.ToString(CultureInfo.InvariantCulture);
            EstimatedValueText = existing.EstimatedValue?.ToString(CultureInfo.InvariantCulture);
            StatusIndex = (int)existing.Status;
            ObverseImagePath = existing.Images.FirstOrDefault(i => i.Side == ImageSide.Obverse)?.LocalPath;
            ReverseImagePath = existing.Images.FirstOrDefault(i => i.Side == ImageSide.Reverse)?.LocalPath;
            // Left empty when the coin has no linked type loaded.
            TypeTitle = existing.CoinType is { } type ? TitleOf(type) : "";
            return;
        }
        // On the new-coin path, the inventory number is suggested before any type or
        // identification fields are set.
        InventoryNumber = await _collection.SuggestInventoryNumberAsync();
        if (typeId is { } tid && await _catalogue.GetByIdAsync(tid) is { } t)
        {
            _coin.CoinTypeId = t.Id;
            TypeTitle = TitleOf(t);
            Authority = t.Authority;
            Denomination = t.Denomination;
            Material = t.Material;
        }
        // The identification overrides the type's fields one by one, and only where it has a
        // value. For example, a type Authority of "X" with an identified Authority of null keeps
        // "X".
        if (identified is { Success: true })
        {
            Authority = identified.Authority ?? Authority;
            Denomination = identified.Denomination ?? Denomination;
            Material = identified.Material ?? Material;
        }
    }

    /// <summary>
    /// Uses the ruler when set, else the authority, then the denomination and the date range,
    /// skipping blanks and joining the rest with " — ".
    /// </summary>
    private static string TitleOf(CoinType t)
        => string.Join(" — ", new[] { string.IsNullOrWhiteSpace(t.Ruler) ? t.AuthorityLocalized : t.RulerLocalized, t.DenominationLocalized, CoinFormat.DateRange(t.DateFrom, t.DateTo) }
            .Where(s => !string.IsNullOrWhiteSpace(s)));

    /// <summary>
    /// Adds or updates the coin, attaches the photos picked, and goes back; a date or amount that
    /// doesn't parse is reported and nothing is saved.
    /// </summary>
    [RelayCommand]
    private async Task SaveAsync()
    {
        DateTime? date = null;
        if (!string.IsNullOrWhiteSpace(PurchaseDateText))
        {
            // The invariant culture matches the yyyy-MM-dd text written on load, so an unchanged
            // date parses back to the same day.
            if (!DateTime.TryParse(PurchaseDateText.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
            {
                _notifications.Notify(L.F("EditInvalidDate", L.T("FieldPurchaseDate"), PurchaseDateText));
                return;
            }
            date = d;
        }
        // Runs only after the date passes. Both amounts must parse before anything is written to
        // _coin.
        if (!TryDecimal(PurchasePriceText, "FieldPurchasePrice", _notifications, out var price)
            || !TryDecimal(EstimatedValueText, "FieldEstimatedValue", _notifications, out var value)) return;

        _coin.InventoryNumber = Blank(InventoryNumber);
        _coin.Authority = Blank(Authority);
        _coin.Denomination = Blank(Denomination);
        _coin.Material = Blank(Material);
        _coin.PurchaseDate = date;
        _coin.PurchasePrice = price;
        _coin.EstimatedValue = value;
        _coin.Status = (CoinStatus)StatusIndex;
        // IsNew is cleared after the add, so a second save on this instance updates the coin
        // instead of adding it again.
        if (IsNew)
        {
            await _collection.AddAsync(_coin);
            IsNew = false;
        }
        else await _collection.UpdateAsync(_coin);
        // This runs after the add or update, so the pictures go to the coin's id. The dictionary
        // is cleared afterwards so they are not attached a second time.
        foreach (var (side, stored) in _newImages)
            await _collection.ReplaceImageAsync(_coin.Id, new ImageAsset { Side = side, LocalPath = stored.LocalPath });
        _newImages.Clear();
        _notifications.Notify(L.T("NotifyCoinSaved"));
        _navigation.GoBack();
    }

    [RelayCommand]
    private async Task DeleteAsync()
    {
        // A coin that was never saved has nothing to delete, so the screen just closes without
        // asking.
        if (!IsNew)
        {
            // The prompt names the inventory number, or the type title when the number is null.
            if (!await _dialogs.ConfirmAsync(L.T("ColDeleteTitle"), L.F("ColDeleteConfirmFormat", InventoryNumber ?? TypeTitle))) return;
            await _collection.DeleteAsync(_coin.Id);
            _notifications.Notify(L.T("NotifyCoinDeleted"));
        }
        _navigation.GoBack();
    }

    [RelayCommand]
    private void Cancel() => _navigation.GoBack();

    [RelayCommand]
    private Task ReplaceObverseImageAsync() => PickImageAsync(ImageSide.Obverse);

    [RelayCommand]
    private Task ReplaceReverseImageAsync() => PickImageAsync(ImageSide.Reverse);

    private async Task PickImageAsync(ImageSide side)
    {
        if (await PickPictureAsync(side, _dialogs, _images, _notifications) is not { } stored) return;
        // The picture is only recorded here; nothing reaches the collection until SaveAsync.
        _newImages[side] = stored;
        if (side == ImageSide.Obverse) ObverseImagePath = stored.LocalPath;
        else ReverseImagePath = stored.LocalPath;
    }
}
