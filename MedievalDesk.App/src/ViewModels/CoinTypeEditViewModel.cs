/*
 * Copies a catalogue type's fields into editable strings, lets the user change them, and writes
 * them back to the same entity. Numbers and years are shown as invariant-culture text and checked
 * on save, and text fields pass through Blank before they are stored. Pictures work differently: a
 * replaced picture is written to the catalogue at once rather than on save, so Cancel does not
 * undo it. Save and Cancel both return through NavigationService.GoBack, which refreshes the
 * previous screen.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MedievalDesk.App.Services;
using MedievalDesk.Core;
using MedievalDesk.Core.Catalogue;
using MedievalDesk.Core.Entities;
using MedievalDesk.Core.Images;

namespace MedievalDesk.App.ViewModels;

/// <summary>
/// Edits a catalogue type's fields and pictures (CoinTypeEditView).
/// </summary>
public partial class CoinTypeEditViewModel : ViewModelBase
{
    private readonly ICatalogueService _catalogue;
    private readonly IImageStorage _images;
    private readonly NavigationService _navigation;
    private readonly DialogService _dialogs;
    private readonly NotificationService _notifications;
    private readonly Guid _id;
    /// <summary>
    /// Stays null until a type loads, for example when the id is unknown. While it is null, Save
    /// and picture replacement do nothing.
    /// </summary>
    private CoinType? _type;

    [ObservableProperty] private string _title = "";
    [ObservableProperty] private string _subtitle = "";
    [ObservableProperty] private string? _obverseImagePath;
    [ObservableProperty] private string? _reverseImagePath;
    [ObservableProperty] private string? _authority;
    [ObservableProperty] private string? _ruler;
    [ObservableProperty] private string? _denomination;
    [ObservableProperty] private string? _material;
    [ObservableProperty] private string? _mint;
    [ObservableProperty] private string? _region;
    [ObservableProperty] private string? _typeFormat;
    [ObservableProperty] private string? _weightText;
    [ObservableProperty] private string? _diameterText;
    [ObservableProperty] private string? _dieAxisText;
    [ObservableProperty] private string? _dateFromText;
    [ObservableProperty] private string? _dateToText;
    [ObservableProperty] private string? _description;
    [ObservableProperty] private string? _obverseLegend;
    [ObservableProperty] private string? _obverseDescription;
    [ObservableProperty] private string? _reverseLegend;
    [ObservableProperty] private string? _reverseDescription;
    [ObservableProperty] private string? _primaryReference;
    [ObservableProperty] private string? _secondaryReference;
    [ObservableProperty] private string? _otherReferences;
    [ObservableProperty] private string? _notes;

    public IReadOnlyList<string> DenominationSuggestions { get; } = DenominationCatalog.All;
    /// <summary>
    /// Filled once from the catalogue's known materials, before the type itself loads.
    /// </summary>
    public ObservableCollection<string> MaterialSuggestions { get; } = new();

    public CoinTypeEditViewModel(ICatalogueService catalogue, IImageStorage images, NavigationService navigation,
        DialogService dialogs, NotificationService notifications, Guid id)
    {
        _catalogue = catalogue;
        _images = images;
        _navigation = navigation;
        _dialogs = dialogs;
        _notifications = notifications;
        _id = id;
        Loaded = LoadAsync();
    }

    /// <summary>
    /// Completes when the type and the material list are loaded.
    /// </summary>
    public Task Loaded { get; }

    private async Task LoadAsync()
    {
        foreach (var m in await _catalogue.GetMaterialsAsync()) MaterialSuggestions.Add(m);
        if (await _catalogue.GetByIdAsync(_id) is not { } t) return;
        _type = t;
        Title = string.IsNullOrWhiteSpace(t.Ruler) ? t.AuthorityLocalized : t.RulerLocalized;
        // Unlike the detail screen, this subtitle leaves out the historical entity.
        Subtitle = string.Join(" — ", new[] { t.DenominationLocalized, CoinFormat.DateRange(t.DateFrom, t.DateTo) }.Where(s => !string.IsNullOrWhiteSpace(s)));
        // There is no fallback here, unlike the detail screen: a type with no obverse-side picture
        // leaves the obverse slot empty.
        ObverseImagePath = t.Images.FirstOrDefault(i => i.Side == ImageSide.Obverse)?.LocalPath;
        ReverseImagePath = t.Images.FirstOrDefault(i => i.Side == ImageSide.Reverse)?.LocalPath;
        Authority = t.Authority;
        Ruler = t.Ruler;
        Denomination = t.Denomination;
        Material = t.Material;
        Mint = t.Mint;
        Region = t.Region;
        TypeFormat = t.TypeFormat;
        // Written with the invariant culture, so a weight of 3.5 reads "3.5" whatever the UI
        // language.
        WeightText = t.WeightGrams?.ToString(CultureInfo.InvariantCulture);
        DiameterText = t.DiameterMm?.ToString(CultureInfo.InvariantCulture);
        DieAxisText = t.AxisHours?.ToString(CultureInfo.InvariantCulture);
        DateFromText = t.DateFrom?.ToString(CultureInfo.InvariantCulture);
        DateToText = t.DateTo?.ToString(CultureInfo.InvariantCulture);
        Description = t.FrenchDisplayDescription;
        ObverseLegend = t.ObverseLegend;
        ObverseDescription = t.ObverseDescription;
        ReverseLegend = t.ReverseLegend;
        ReverseDescription = t.ReverseDescription;
        // These three text boxes map to ReferencePrimary, RicReference and CrawfordReference in
        // that order. SaveAsync writes them back the same way.
        PrimaryReference = t.ReferencePrimary;
        SecondaryReference = t.RicReference;
        OtherReferences = t.CrawfordReference;
        Notes = t.Notes;
    }

    /// <summary>
    /// Writes the fields and goes back; a number or year that doesn't parse is reported and
    /// nothing is saved.
    /// </summary>
    [RelayCommand]
    private async Task SaveAsync()
    {
        if (_type is null) return;
        var n = _notifications;
        // The || chain stops at the first field that fails. The return comes before any
        // assignment, so a failed check leaves _type untouched.
        if (!TryDecimal(WeightText, "EditWeightG", n, out var weight) || !TryDecimal(DiameterText, "EditDiameterMm", n, out var diameter)
            || !TryInt(DieAxisText, "EditAxeHeures", n, out var axis) || !TryInt(DateFromText, "EditDateFrom", n, out var from)
            || !TryInt(DateToText, "EditDate", n, out var to))
            return;
        // The fields are written onto the instance loaded in LoadAsync, and that same object is
        // handed to UpdateTypeAsync.
        _type.Authority = Blank(Authority);
        _type.Ruler = Blank(Ruler);
        _type.Denomination = Blank(Denomination);
        _type.Material = Blank(Material);
        _type.Mint = Blank(Mint);
        _type.Region = Blank(Region);
        _type.TypeFormat = Blank(TypeFormat);
        _type.WeightGrams = weight;
        _type.DiameterMm = diameter;
        _type.AxisHours = axis;
        _type.DateFrom = from;
        _type.DateTo = to;
        _type.FrenchDisplayDescription = Blank(Description);
        _type.ObverseLegend = Blank(ObverseLegend);
        _type.ObverseDescription = Blank(ObverseDescription);
        _type.ReverseLegend = Blank(ReverseLegend);
        _type.ReverseDescription = Blank(ReverseDescription);
        _type.ReferencePrimary = Blank(PrimaryReference);
        _type.RicReference = Blank(SecondaryReference);
        _type.CrawfordReference = Blank(OtherReferences);
        _type.Notes = Blank(Notes);
        await _catalogue.UpdateTypeAsync(_type);
        _notifications.Notify(L.T("NotifyTypeSaved"));
        // GoBack refreshes the screen underneath, such as the detail fiche that opened this one,
        // so it reloads the saved values.
        _navigation.GoBack();
    }

    [RelayCommand]
    private void Cancel() => _navigation.GoBack();

    [RelayCommand]
    private Task ReplaceObverseImageAsync() => ReplaceImageAsync(ImageSide.Obverse);

    [RelayCommand]
    private Task ReplaceReverseImageAsync() => ReplaceImageAsync(ImageSide.Reverse);

    private async Task ReplaceImageAsync(ImageSide side)
    {
        // Stops when no type is loaded or the pick returns nothing.
        if (_type is null || await PickPictureAsync(side, _dialogs, _images, _notifications) is not { } stored) return;
        // The picture is saved at once, with the side passed separately from the asset. The new
        // path then shows in the matching slot.
        await _catalogue.SetTypeImageAsync(_type.Id, side, new ImageAsset { LocalPath = stored.LocalPath });
        if (side == ImageSide.Obverse) ObverseImagePath = stored.LocalPath;
        else ReverseImagePath = stored.LocalPath;
    }
}
