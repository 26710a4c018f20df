/*
 * Loads one catalogue type by id and turns it into display text: a title, a subtitle, two pictures
 * and a description. It also builds labelled field rows, dropping empty ones, and a deduplicated
 * reference list. Loading starts in the constructor and runs again through RefreshAsync, which
 * NavigationService.GoBack calls, so returning from the edit screen shows the saved changes. The
 * commands navigate to the edit screen, to a catalogue filtered on this type, or to a new
 * collection coin for it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MedievalDesk.App.Services;
using MedievalDesk.Core;
using MedievalDesk.Core.Catalogue;
using MedievalDesk.Core.Entities;
using MedievalDesk.Services.Dashboard;
using Microsoft.Extensions.DependencyInjection;

namespace MedievalDesk.App.ViewModels;

/// <summary>
/// The full fiche of a catalogue type: every field, its references and pictures.
/// </summary>
public partial class CoinTypeDetailViewModel : ViewModelBase
{
    private readonly ICatalogueService _catalogue;
    private readonly NavigationService _navigation;
    private readonly IServiceProvider _sp;

    [ObservableProperty] private CoinType? _type;
    [ObservableProperty] private string _title = "";
    [ObservableProperty] private string _subtitle = "";
    [ObservableProperty] private string? _obverseImagePath;
    [ObservableProperty] private string? _reverseImagePath;
    [ObservableProperty] private string _description = "";
    [ObservableProperty] private IReadOnlyList<KeyValuePair<string, string>> _rows = [];
    [ObservableProperty] private string _references = "";

    public CoinTypeDetailViewModel(ICatalogueService catalogue, NavigationService navigation, IServiceProvider sp, Guid id)
    {
        _catalogue = catalogue;
        _navigation = navigation;
        _sp = sp;
        Id = id;
        Loaded = LoadAsync();
    }

    public Guid Id { get; }

    /// <summary>
    /// Completes when the first load is done.
    /// </summary>
    public Task Loaded { get; }

    public override Task RefreshAsync() => LoadAsync();

    private async Task LoadAsync()
    {
        // An unknown id leaves every property at its current value, which on the first load is
        // empty.
        if (await _catalogue.GetByIdAsync(Id) is not { } t) return;
        Type = t;
        // The blank test is on Ruler, but the localized form is what is shown. With no ruler, the
        // authority stands in as the title.
        Title = string.IsNullOrWhiteSpace(t.Ruler) ? t.AuthorityLocalized : t.RulerLocalized;
        Subtitle = string.Join(" — ", new[] { t.DenominationLocalized, t.HistoricalEntityLocalized, CoinFormat.DateRange(t.DateFrom, t.DateTo) }
            .Where(s => !string.IsNullOrWhiteSpace(s)));
        // The obverse falls back to the first picture of any side, so a type whose only picture is
        // a reverse shows it in both slots.
        ObverseImagePath = (t.Images.FirstOrDefault(i => i.Side == ImageSide.Obverse) ?? t.Images.FirstOrDefault())?.LocalPath;
        ReverseImagePath = t.Images.FirstOrDefault(i => i.Side == ImageSide.Reverse)?.LocalPath;
        Description = string.Join(Environment.NewLine, new[] { t.FrenchDisplayDescription, t.ObverseDescriptionLocalized, t.ReverseDescriptionLocalized }
            .Where(s => !string.IsNullOrWhiteSpace(s)));
        // Each pair is a string-table key and a value. Pairs with a blank value are dropped, and
        // the rest get their translated label. Numbers use ToString() in the current culture, so a
        // weight of 3.5 may show as 3,5.
        Rows = new (string Key, string? Value)[]
        {
            ("FieldAuthority", t.AuthorityLocalized), ("FieldRuler", t.RulerLocalized),
            ("FieldDynasty", CatalogTerms.Dynasty(t.Dynasty ?? "")), ("FieldEntity", t.HistoricalEntityLocalized),
            ("FieldTerritory", t.ModernTerritoryCode is { } code ? CatalogTerms.Territory(code) : null),
            ("FieldAuthorityType", CatalogTerms.AuthorityTypeLabel(t.AuthorityType)),
            ("FieldDenomination", t.DenominationLocalized), ("FieldMaterial", t.MaterialLocalized),
            ("FieldMintMark", t.Mint), ("FieldRegion", t.Region), ("FieldDate", CoinFormat.DateRange(t.DateFrom, t.DateTo)),
            ("FieldPeriod", L.T(DashboardService.PeriodKey(MedievalPeriods.Classify(t.DateFrom, t.DateTo)))),
            ("EditWeightG", t.WeightGrams?.ToString()), ("EditDiameterMm", t.DiameterMm?.ToString()),
            ("EditAxeHeures", t.AxisHours?.ToString()), ("FieldObverseLegend", t.ObverseLegend),
            ("FieldReverseLegend", t.ReverseLegend), ("FieldCatalogCode", t.CatalogCode),
            ("FieldStatus", CatalogTerms.VerificationLabel(t.VerificationStatus)), ("FieldNotes", t.Notes),
        }.Where(r => !string.IsNullOrWhiteSpace(r.Value)).Select(r => new KeyValuePair<string, string>(L.T(r.Key), r.Value!)).ToList();
        // Entries from the References list join as "catalogue reference", trimmed so that an empty
        // catalogue leaves just the reference. Distinct removes exact repeats, such as a primary
        // reference that also appears in that list.
        References = string.Join(Environment.NewLine, new[] { t.ReferencePrimary, t.RicReference, t.CrawfordReference }
            .Concat(t.References.Select(r => $"{r.Catalogue} {r.Reference}".Trim()))
            .Where(s => !string.IsNullOrWhiteSpace(s)).Distinct());
    }

    /// <summary>
    /// ActivatorUtilities takes the id from here and resolves the other constructor arguments from
    /// the provider.
    /// </summary>
    [RelayCommand]
    private void Edit() => _navigation.Navigate(ActivatorUtilities.CreateInstance<CoinTypeEditViewModel>(_sp, Id));

    /// <summary>
    /// Opens the catalogue filtered on this type's historical entity.
    /// </summary>
    [RelayCommand]
    private void OpenInCatalogue()
    {
        // CatalogueViewModel is registered as transient, so each call gives a fresh catalogue
        // screen. The preset is applied only when the type has a historical entity.
        var catalogue = _sp.GetRequiredService<CatalogueViewModel>();
        if (!string.IsNullOrWhiteSpace(Type?.HistoricalEntity)) catalogue.Preset(Type.HistoricalEntity);
        _navigation.Navigate(catalogue);
    }

    /// <summary>
    /// Passing no coin id and no identification makes a new coin linked to this type and pre-filled
    /// from it.
    /// </summary>
    [RelayCommand]
    private void AddToCollection() => _navigation.Navigate(CollectionCoinEditViewModel.Create(_sp, null, Id, null));

    [RelayCommand]
    private void Back() => _navigation.GoBack();
}
