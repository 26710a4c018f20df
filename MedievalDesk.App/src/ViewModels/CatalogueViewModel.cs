using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MedievalDesk.App.Services;
using MedievalDesk.Core;
using MedievalDesk.Core.Catalogue;
using MedievalDesk.Core.Collection;
using MedievalDesk.Core.Entities;
using MedievalDesk.Core.Search;
using Microsoft.Extensions.DependencyInjection;

namespace MedievalDesk.App.ViewModels;

/// <summary>
/// The catalogue view: page-size-aware paging, criteria filters mapped back to the catalog master,
/// grid/list cards, and a detail panel with obverse/reverse images, description and attribute tabs.
/// </summary>
public partial class CatalogueViewModel : ViewModelBase
{
    private const int SearchLimit = 100;

    private readonly ICatalogueService _catalogue;
    private readonly ISearchService _search;
    private readonly ICollectionService _collection;
    private readonly IWishlistService _wishlist;
    private readonly IServiceProvider _sp;
    private readonly NavigationService _navigation;

    private int _reloadToken;
    private int _page;
    private int _total;
    private Guid? _detailId;

    private static readonly AuthorityType[] AuthorityTypes =
        { AuthorityType.Imperial, AuthorityType.Royal, AuthorityType.Ecclesiastical, AuthorityType.Municipal, AuthorityType.Uncertain };

    private static readonly VerificationStatus[] Verifications =
        { VerificationStatus.Draft, VerificationStatus.NeedsReview, VerificationStatus.Verified, VerificationStatus.Contested, VerificationStatus.Deprecated };

    // Century dropdown bounds.
    private static readonly Dictionary<int, (int From, int To)> CenturyMap = new()
    {
        { 5, (400, 499) }, { 6, (500, 599) }, { 7, (600, 699) },
        { 8, (700, 799) }, { 9, (800, 899) }, { 10, (900, 999) },
        { 11, (1000, 1099) }, { 12, (1100, 1199) }, { 13, (1200, 1299) },
    };

    private static readonly string[] Roman = { "", "", "", "", "", "V", "VI", "VII", "VIII", "IX", "X", "XI", "XII", "XIII" };

    /// <summary>
    /// Roman is indexed by century number, so only centuries 5 to 13 have labels; the leading
    /// entries are unused placeholders for lower indexes.
    /// </summary>
    private static string CenturyLabel(int n) => L.IsEnglish ? $"{n}th century" : Roman[n] + "e siècle";

    // Per-type TRANSIENT user-photo / wishlist overlays (additive to the French catalog master).
    private readonly Dictionary<Guid, string> _userObv = new();
    private readonly Dictionary<Guid, string> _userRev = new();
    private HashSet<Guid> _wantedIds = new();

    // Gates DbContext access so the fire-and-forget reload/detail work never overlaps another query.
    private readonly SemaphoreSlim _dbGate = new(1, 1);

    // Catalog master (French) criterion values, loaded once at init.
    private IReadOnlyList<string> _materials = Array.Empty<string>();
    private IReadOnlyList<string> _denominations = Array.Empty<string>();
    private IReadOnlyList<string> _entities = Array.Empty<string>();
    private IReadOnlyList<string> _dynasties = Array.Empty<string>();
    private IReadOnlyList<string> _rulers = Array.Empty<string>();
    private IReadOnlyList<string> _territories = Array.Empty<string>();

    private string? _presetEntity;
    private bool _optionsLoaded;

    [ObservableProperty] private string _query = "";
    [ObservableProperty] private bool _isListView;
    [ObservableProperty] private string _resultSummary = "";
    [ObservableProperty] private string _pageInfo = "";
    [ObservableProperty] private bool _canPrev;
    [ObservableProperty] private bool _canNext;
    [ObservableProperty] private bool _isBusy;

    [ObservableProperty] private string _selectedTerritory = L.T("CatAllTerritories");
    [ObservableProperty] private string _selectedCentury = L.T("CatAllCenturies");
    [ObservableProperty] private string _selectedAuthorityType = L.T("CatAllAuthorityTypes");
    [ObservableProperty] private string _selectedHistoricalEntity = L.T("CatAllEntities");
    [ObservableProperty] private string _selectedRuler = L.T("CatAllRulers");
    [ObservableProperty] private string _selectedDynasty = L.T("CatAllDynasties");
    [ObservableProperty] private string _selectedMaterial = L.T("CatAllMaterials");
    [ObservableProperty] private string _selectedDenomination = L.T("CatAllDenominations");
    [ObservableProperty] private string _selectedVerification = L.T("CatAllStatuses");

    /// <summary>Entries-per-page choice: "25" | "50" | "100" | "All" (all = one unbounded page).</summary>
    [ObservableProperty] private string _selectedPageSize = "25";

    /// <summary>The entries-per-page dropdown contents.</summary>
    public ObservableCollection<string> PageSizeOptions { get; } = new() { "25", "50", "100", PageSizeAll };

    /// <summary>Effective page size: 25 / 50 / 100, or a huge bound that means "show all / no pagination".</summary>
    private int CurrentPageSize => SelectedPageSize switch
    {
        "50" => 50,
        "100" => SearchLimit,
        _ when SelectedPageSize == PageSizeAll => int.MaxValue,
        _ => 25,
    };

    // Option lists are filled with display labels in the current culture; the criteria map the
    // selected label back to its catalog master value (see Pick).
    private static string AllTerritories => L.T("CatAllTerritories");
    private static string AllMaterials => L.T("CatAllMaterials");
    private static string AllDenominations => L.T("CatAllDenominations");
    private static string AllRulers => L.T("CatAllRulers");
    private static string AllCenturies => L.T("CatAllCenturies");
    private static string AllAuthorityTypes => L.T("CatAllAuthorityTypes");
    private static string AllEntities => L.T("CatAllEntities");
    private static string AllDynasties => L.T("CatAllDynasties");
    private static string AllStatuses => L.T("CatAllStatuses");
    private static string PageSizeAll => L.T("CatPageAll");

    public ObservableCollection<string> TerritoryOptions { get; } = new() { L.T("CatAllTerritories") };
    public ObservableCollection<string> CenturyOptions { get; } = new(new[] { L.T("CatAllCenturies") }.Concat(CenturyMap.Keys.Select(CenturyLabel)));
    public ObservableCollection<string> AuthorityTypeOptions { get; } = new(new[] { L.T("CatAllAuthorityTypes") }.Concat(AuthorityTypes.Select(CatalogTerms.AuthorityTypeLabel)));
    public ObservableCollection<string> HistoricalEntityOptions { get; } = new() { L.T("CatAllEntities") };
    public ObservableCollection<string> RulerOptions { get; } = new() { L.T("CatAllRulers") };
    public ObservableCollection<string> DynastyOptions { get; } = new() { L.T("CatAllDynasties") };
    public ObservableCollection<string> MaterialOptions { get; } = new() { L.T("CatAllMaterials") };
    public ObservableCollection<string> DenominationOptions { get; } = new() { L.T("CatAllDenominations") };
    public ObservableCollection<string> VerificationOptions { get; } = new(new[] { L.T("CatAllStatuses") }.Concat(Verifications.Select(CatalogTerms.VerificationLabel)));

    public ObservableCollection<CoinTypeListItem> Items { get; } = new();

    // Detail overlay state.
    [ObservableProperty] private bool _detailVisible;
    [ObservableProperty] private int _detailTab;
    [ObservableProperty] private string _detailTitle = "";
    [ObservableProperty] private string _detailSubtitle = "";
    [ObservableProperty] private string _detailDescription = "";
    [ObservableProperty] private bool _hasDetailDescription;
    [ObservableProperty] private string _detailAuthority = "—";
    [ObservableProperty] private string _detailMint = "—";
    [ObservableProperty] private string _detailDate = "—";
    [ObservableProperty] private string _detailMaterial = "—";
    [ObservableProperty] private string _detailReference = "—";
    [ObservableProperty] private string? _detailObverseLegend;
    [ObservableProperty] private string? _detailReverseLegend;
    [ObservableProperty] private string? _detailObverseImagePath;
    [ObservableProperty] private string? _detailReverseImagePath;
    [ObservableProperty] private bool _detailHasReverse;

    // Image-zoom overlay: a large view of the clicked obverse/reverse photo.
    [ObservableProperty] private bool _zoomVisible;
    [ObservableProperty] private string? _zoomImagePath;

    public CatalogueViewModel(ICatalogueService catalogue, ISearchService search, ICollectionService collection, IWishlistService wishlist, IServiceProvider sp, NavigationService navigation)
    {
        _catalogue = catalogue;
        _search = search;
        _collection = collection;
        _wishlist = wishlist;
        _sp = sp;
        _navigation = navigation;
        _ = InitAsync();
    }

    partial void OnQueryChanged(string value)
    {
        // A new query or filter always restarts from the first page, since the old page index may
        // lie past the end of the new result.
        _page = 0;
        DebouncedReload();
    }

    partial void OnSelectedTerritoryChanged(string value)
    {
        _page = 0;
        _ = ReloadAsync();
    }

    partial void OnSelectedCenturyChanged(string value)
    {
        _page = 0;
        _ = ReloadAsync();
    }

    partial void OnSelectedAuthorityTypeChanged(string value)
    {
        _page = 0;
        _ = ReloadAsync();
    }

    partial void OnSelectedHistoricalEntityChanged(string value)
    {
        _page = 0;
        _ = ReloadAsync();
    }

    partial void OnSelectedRulerChanged(string value)
    {
        _page = 0;
        _ = ReloadAsync();
    }

    partial void OnSelectedDynastyChanged(string value)
    {
        _page = 0;
        _ = ReloadAsync();
    }

    partial void OnSelectedMaterialChanged(string value)
    {
        _page = 0;
        _ = ReloadAsync();
    }

    partial void OnSelectedDenominationChanged(string value)
    {
        _page = 0;
        _ = ReloadAsync();
    }

    partial void OnSelectedVerificationChanged(string value)
    {
        _page = 0;
        _ = ReloadAsync();
    }

    partial void OnSelectedPageSizeChanged(string value)
    {
        _page = 0;
        _ = ReloadAsync();
    }

    /// <summary>"Ouvrir dans le catalogue": presets the Authority filter to <paramref name="entity"/>.
    /// Applied now when the option lists are loaded, otherwise queued and applied once
    /// <see cref="InitAsync"/> has loaded them.</summary>
    public void Preset(string entity)
    {
        // Stored even when applied now; ApplyPreset clears it so it is used only once.
        _presetEntity = entity;
        if (_optionsLoaded) ApplyPreset();
    }

    /// <summary>Sets the Authority dropdown to a pending <see cref="Preset"/> (no-op if none queued).
    /// The value is mapped through CatalogTerms.Authority to the label the dropdown lists, falling
    /// back to the value itself.</summary>
    private void ApplyPreset()
    {
        // The dropdown holds display labels, so the master value is shown through its label when
        // one exists.
        if (_presetEntity is { } e) SelectedHistoricalEntity = CatalogTerms.Authority(e) ?? e;
        _presetEntity = null;
    }

    private async Task InitAsync()
    {
        // Criteria values are loaded as the catalog master (French) so the master always filters,
        // whatever the UI language shows. Read inside the gate, since a dropdown or query change
        // can start a reload on the same context meanwhile.
        await _dbGate.WaitAsync();
        try
        {
            _materials = await _catalogue.GetMaterialsAsync();
            _denominations = await _catalogue.GetDenominationsAsync();
            _entities = await _catalogue.GetHistoricalEntitiesAsync();
            _dynasties = await _catalogue.GetDynastiesAsync();
            _rulers = await _catalogue.GetRulersAsync();
            _territories = await _catalogue.GetTerritoriesAsync();
        }
        finally { _dbGate.Release(); }

        // Option lists show the DISPLAY label, sorted in the current collation (territories unsorted).
        AddOptions(MaterialOptions, Sorted(_materials, CatalogTerms.Material));
        AddOptions(DenominationOptions, Sorted(_denominations, CatalogTerms.Denomination));
        AddOptions(HistoricalEntityOptions, Sorted(_entities, CatalogTerms.Authority));
        AddOptions(DynastyOptions, Sorted(_dynasties, CatalogTerms.Dynasty));
        AddOptions(RulerOptions, Sorted(_rulers, CatalogTerms.Ruler));
        AddOptions(TerritoryOptions, _territories.Select(CatalogTerms.Territory));

        // Set before ApplyPreset so a Preset call arriving after this point applies at once
        // instead of being queued and lost.
        _optionsLoaded = true;
        ApplyPreset();   // the lists are loaded now — apply the queued preset
        // Overlays are loaded before the first reload so the first cards already show owned photos
        // and wishlist flags.
        await LoadCollectionOverlaysAsync();
        await ReloadAsync();
    }

    /// <summary>The master values displayed via <paramref name="toDisplay"/>, in the current
    /// collation.</summary>
    private static IEnumerable<string> Sorted(IEnumerable<string> french, Func<string, string?> toDisplay)
    {
        var culture = DeskSuite.Localization.Localizer.Current.Culture;
        // Display labels fall back to the master value when no label exists; the comparer ignores
        // case.
        return french.Select(v => toDisplay(v) ?? v).OrderBy(v => v, StringComparer.Create(culture, true));
    }

    /// <summary>Rebuilds the transient overlays the grid shows: a type's owned photo (obverse first,
    /// else any owned image), its owned reverse photo, and the wishlist.</summary>
    private async Task LoadCollectionOverlaysAsync()
    {
        // Read inside the gate, so the collection and wishlist contexts are not used by a detail
        // load or a wishlist toggle at the same time.
        await _dbGate.WaitAsync();
        try
        {
            _userObv.Clear();
            _userRev.Clear();
            foreach (var c in await _collection.GetAllAsync())
            {
                // Collection coins not linked to a catalogue type have nothing to overlay.
                if (c.CoinTypeId is not { } tid) continue;
                // When several owned coins share a type, the first coin with a matching photo wins.
                if (!_userObv.ContainsKey(tid))
                {
                    var img = c.Images.FirstOrDefault(i => i.IsUserOwned && i.Side == ImageSide.Obverse)
                              ?? c.Images.FirstOrDefault(i => i.IsUserOwned);
                    if (img != null) _userObv[tid] = img.LocalPath;
                }
                if (!_userRev.ContainsKey(tid))
                {
                    var img = c.Images.FirstOrDefault(i => i.IsUserOwned && i.Side == ImageSide.Reverse);
                    if (img != null) _userRev[tid] = img.LocalPath;
                }
            }
            var wanted = await _wishlist.GetWantedIdsAsync();
            _wantedIds = wanted.ToHashSet();
        }
        finally { _dbGate.Release(); }
    }

    private static void AddOptions(ObservableCollection<string> target, IEnumerable<string> values)
    {
        // Seeded with the existing entries so the leading "All …" choice and repeated labels,
        // compared without case, are not added twice.
        var set = new HashSet<string>(target, StringComparer.OrdinalIgnoreCase);
        foreach (var v in values)
        {
            // Blank values would make an empty, unselectable option.
            if (string.IsNullOrWhiteSpace(v)) continue;
            if (set.Add(v)) target.Add(v);
        }
    }

    private CancellationTokenSource? _debounceCts;

    /// <summary>Instant search (free text): debounced keystrokes, each superseding the previous one.</summary>
    private async void DebouncedReload()
    {
        // Cancelling the previous delay means only the last keystroke within 180 ms triggers a
        // reload.
        _debounceCts?.Cancel();
        var cts = _debounceCts = new CancellationTokenSource();
        try { await Task.Delay(180, cts.Token); }
        catch (OperationCanceledException) { return; }
        // Compares the local source, not the field, so a newer keystroke that replaced the field
        // does not let this one through.
        if (!cts.IsCancellationRequested) await ReloadAsync();
    }

    private CatalogueFilter BuildFilter()
    {
        // Criteria are matched as the catalog master (French); the dropdowns hold display labels,
        // so each picked option is mapped back to its master value.
        var territory = _territories.FirstOrDefault(code => CatalogTerms.Territory(code) == SelectedTerritory);
        // Cast to nullable so that no match gives null (no criterion) instead of the first enum
        // member.
        var authorityType = AuthorityTypes.Cast<AuthorityType?>().FirstOrDefault(a => CatalogTerms.AuthorityTypeLabel(a!.Value) == SelectedAuthorityType);
        var verification = Verifications.Cast<VerificationStatus?>().FirstOrDefault(v => CatalogTerms.VerificationLabel(v!.Value) == SelectedVerification);
        var century = CenturyMap.FirstOrDefault(kv => CenturyLabel(kv.Key) == SelectedCentury);
        // FirstOrDefault yields a default pair when no century label matches (the "All" choice),
        // and (0, 0) never occurs in the map, so a default value means no date bounds.
        var (from, to) = century.Value == default ? ((int?)null, (int?)null) : ((int?)century.Value.From, (int?)century.Value.To);
        var material = Pick(SelectedMaterial, AllMaterials, _materials, CatalogTerms.Material);
        var denom = Pick(SelectedDenomination, AllDenominations, _denominations, CatalogTerms.Denomination);
        var entity = Pick(SelectedHistoricalEntity, AllEntities, _entities, CatalogTerms.Authority);
        var dynasty = Pick(SelectedDynasty, AllDynasties, _dynasties, CatalogTerms.Dynasty);
        // An unmatched territory label yields null, meaning no territory criterion.
        var terr = string.IsNullOrEmpty(territory) ? null : territory;
        var rulerKey = Pick(SelectedRuler, AllRulers, _rulers, CatalogTerms.Ruler);
        // No culture criterion.
        return new CatalogueFilter(null, material, denom,
            null, null,
            authorityType,
            entity, dynasty, verification, terr,
            rulerKey, from, to);
    }

    /// <summary>General criteria refresh: restore every dropdown to its neutral "All" state,
    /// which re-applies the criteria. Useful with a large catalog to clear a narrowing filter set at once.</summary>
    [RelayCommand]
    private void ResetFilters()
    {
        // Each assignment fires its change handler and reload; the reload token makes all but the
        // last of these reloads drop their results.
        SelectedTerritory = L.T("CatAllTerritories"); SelectedCentury = L.T("CatAllCenturies");
        SelectedAuthorityType = L.T("CatAllAuthorityTypes"); SelectedHistoricalEntity = L.T("CatAllEntities");
        SelectedRuler = L.T("CatAllRulers"); SelectedDynasty = L.T("CatAllDynasties");
        SelectedMaterial = L.T("CatAllMaterials"); SelectedDenomination = L.T("CatAllDenominations");
        SelectedVerification = L.T("CatAllStatuses");
    }

    /// <summary>The dropdown's master value, or null when it holds the leading "All …" choice:
    /// a dropdown holds the DISPLAY label, the criteria expect the MASTER, so the label is mapped back.</summary>
    internal static string? Pick(string selected, string all, IEnumerable<string> french, Func<string, string?> toDisplay)
        => selected == all ? null : CatalogTerms.FromDisplay(selected, french, toDisplay);

    private async Task ReloadAsync()
    {
        // Each reload takes a fresh token; only the reload holding the latest token may touch
        // Items, paging state or IsBusy.
        var token = ++_reloadToken;
        IsBusy = true;
        try
        {
            var searching = !string.IsNullOrWhiteSpace(Query);
            var filter = BuildFilter();
            var pageSize = CurrentPageSize;   // 25 / 50 / 100, or unbounded for "All"

            // The gate serialises database work with SelectAsync, since reloads and detail loads
            // are started without awaiting and could otherwise overlap on the same context.
            await _dbGate.WaitAsync();
            IReadOnlyList<CoinType> page;
            try
            {
                // A reload started after this one bumped the token while this one waited on the
                // gate; bailing out before querying avoids running a stale query that would be
                // discarded anyway.
                if (token != _reloadToken) return;
                if (searching)
                {
                    // Free-text search ignores the dropdown filters and paging, and returns at
                    // most SearchLimit results in one list.
                    page = await _search.SearchCoinTypesAsync(Query, SearchLimit);
                }
                else
                {
                    _total = await _catalogue.CountAsync(filter);
                    // The offset is page index times page size; with "All" the page index stays 0,
                    // so the product never overflows.
                    page = await _catalogue.GetPageAsync(_page * pageSize, pageSize, filter);
                }
            }
            finally { _dbGate.Release(); }
            // Checked again after the queries because a newer reload may have started while these
            // awaited; without it a slower, older result could overwrite the newer list.
            if (token != _reloadToken) return;

            Items.Clear();
            foreach (var t in page)
                Items.Add(new CoinTypeListItem(
                    t,
                    _userObv.TryGetValue(t.Id, out var o) ? o : null,
                    _userRev.TryGetValue(t.Id, out var r) ? r : null,
                    _wantedIds.Contains(t.Id)));

            if (searching)
            {
                ResultSummary = L.F("CatResultsForQuery", Items.Count, Query);
                PageInfo = "";
                CanPrev = CanNext = false;
            }
            else
            {
                // At least one page even when the total is zero. With "All" the size is
                // int.MaxValue, so any total gives one page; e.g. 51 types at 25 per page gives 3
                // pages.
                var pageCount = Math.Max(1, (int)Math.Ceiling(_total / (double)pageSize));
                ResultSummary = L.F("CatTypesCount", _total);
                PageInfo = pageCount == 1 ? L.F("CatShownCount", Items.Count) : L.F("CatPageOf", _page + 1, pageCount);
                CanPrev = _page > 0;
                CanNext = _page < pageCount - 1;
            }
        }
        finally
        {
            // Only the newest reload clears the busy flag, so an abandoned older one cannot hide
            // the indicator while the current one is still running.
            if (token == _reloadToken) IsBusy = false;
        }
    }

    /// <summary>
    /// Shows what an editor changed: owned photos, wishlist flags and the page.
    /// </summary>
    public override async Task RefreshAsync()
    {
        await LoadCollectionOverlaysAsync();
        await ReloadAsync();
    }

    [RelayCommand]
    private void ShowGrid() => IsListView = false;

    [RelayCommand]
    private void ShowList() => IsListView = true;

    [RelayCommand]
    private void NextPage()
    {
        if (CanNext) { _page++; _ = ReloadAsync(); }
    }

    [RelayCommand]
    private void PrevPage()
    {
        if (CanPrev) { _page--; _ = ReloadAsync(); }
    }

    /// <summary>Switches the detail panel to the tab whose index is given as a string.</summary>
    [RelayCommand]
    private void SelectTab(string? index)
    {
        // A non-numeric argument leaves the current tab unchanged.
        if (int.TryParse(index, out var i)) DetailTab = i;
    }

    /// <summary>The Description tab's text: in English the bilingual obverse/reverse descriptions
    /// when the type carries them; otherwise the French display description, else the bilingual text.</summary>
    private static string DescriptionOf(CoinType t)
    {
        var bilingual = string.Join(Environment.NewLine,
            new[] { t.ObverseDescriptionLocalized, t.ReverseDescriptionLocalized }
                .Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
        // In English the bilingual text wins; otherwise the French description wins when present,
        // and the bilingual text is the last resort, which may be empty.
        if (L.IsEnglish && bilingual.Length > 0) return bilingual;
        if (!string.IsNullOrWhiteSpace(t.FrenchDisplayDescription)) return t.FrenchDisplayDescription.Trim();
        return bilingual;
    }

    public async Task SelectAsync(CoinTypeListItem item)
    {
        // Selection is marked before the data loads so the card highlights immediately.
        foreach (var x in Items) x.IsSelected = ReferenceEquals(x, item);

        await _dbGate.WaitAsync();
        CoinType? t;
        IReadOnlyList<CollectionCoin> cols;
        try
        {
            t = await _catalogue.GetByIdAsync(item.Id);
            // The collection is read only when the type exists, and inside the gate, so it cannot
            // overlap a reload.
            cols = t == null ? Array.Empty<CollectionCoin>() : await _collection.GetAllAsync();
        }
        finally { _dbGate.Release(); }
        // A type deleted since the list loaded leaves the panel as it was.
        if (t == null) return;

        _detailId = t.Id;

        DetailDescription = DescriptionOf(t);
        // Open on the Description tab when there is a description, otherwise on the next tab.
        HasDetailDescription = DetailDescription.Length > 0;
        // Tab 1 is used when there is no description, so the panel never opens on an empty tab.
        DetailTab = HasDetailDescription ? 0 : 1;
        // Localized names in the current language.
        DetailTitle = string.IsNullOrWhiteSpace(t.Ruler)
            ? (string.IsNullOrWhiteSpace(t.Authority) ? L.T("PdfCoinType") : t.AuthorityLocalized)
            : t.RulerLocalized;
        DetailSubtitle = string.Join(" — ",
            new[] { t.DenominationLocalized, t.HistoricalEntityLocalized, CoinFormat.DateRange(t.DateFrom, t.DateTo) }
                .Where(s => !string.IsNullOrWhiteSpace(s)));
        DetailAuthority = Dash(t.AuthorityLocalized);
        DetailMint = Dash(t.Mint);
        DetailDate = Dash(CoinFormat.DateRange(t.DateFrom, t.DateTo));
        DetailMaterial = Dash(t.MaterialLocalized);
        DetailReference = Dash(t.ReferencePrimary ?? t.RicReference);
        DetailObverseLegend = t.ObverseLegend;
        DetailReverseLegend = t.ReverseLegend;

        // Any image stands in for the obverse when none is marked obverse; the reverse has no such
        // fallback.
        var obv = t.Images.FirstOrDefault(i => i.Side == ImageSide.Obverse) ?? t.Images.FirstOrDefault();
        var rev = t.Images.FirstOrDefault(i => i.Side == ImageSide.Reverse);
        DetailObverseImagePath = obv?.LocalPath;
        DetailReverseImagePath = rev?.LocalPath;
        DetailHasReverse = rev != null;

        // If the signed-in user already owns this type, show THEIR photo instead (overrides the catalogue's).
        var own = cols.FirstOrDefault(c => c.CoinTypeId == t.Id);
        // Owned photos override catalogue images side by side; a missing owned side keeps the
        // catalogue image.
        if (own != null)
        {
            var uObv = own.Images.FirstOrDefault(i => i.IsUserOwned && i.Side == ImageSide.Obverse)
                       ?? own.Images.FirstOrDefault(i => i.IsUserOwned);
            var uRev = own.Images.FirstOrDefault(i => i.IsUserOwned && i.Side == ImageSide.Reverse);
            if (uObv != null) DetailObverseImagePath = uObv.LocalPath;
            if (uRev != null) { DetailReverseImagePath = uRev.LocalPath; DetailHasReverse = true; }
        }
        DetailVisible = true;
    }

    [RelayCommand]
    private void CloseDetail() => DetailVisible = false;

    /// <summary>Opens the image-zoom overlay on the clicked photo's path.</summary>
    [RelayCommand]
    private void ShowZoom(string? path)
    {
        if (string.IsNullOrWhiteSpace(path)) return;
        ZoomImagePath = path;
        ZoomVisible = true;
    }

    [RelayCommand]
    private void CloseZoom() => ZoomVisible = false;

    /// <summary>Toggles the type on the signed-in user's wishlist and updates the card.</summary>
    public async Task ToggleWishlistAsync(CoinTypeListItem item)
    {
        // The card changes only after the store call finishes, so a failing call leaves the card
        // unchanged.
        var newValue = !item.IsWanted;
        await _dbGate.WaitAsync();
        try { await _wishlist.SetWantedAsync(item.Id, newValue); }
        finally { _dbGate.Release(); }
        item.IsWanted = newValue;
        // Kept in the overlay too, so the next reload of the page shows the flag.
        if (newValue) _wantedIds.Add(item.Id); else _wantedIds.Remove(item.Id);
    }

    /// <summary>Deletes a coin TYPE from the catalogue after confirmation. Drops the card from view
    /// and closes the detail panel if it was showing that type.</summary>
    public async Task DeleteTypeAsync(CoinTypeListItem item)
    {
        var dlg = _sp.GetRequiredService<DialogService>();
        var label = string.Join(" — ", new[] { item.Authority, item.Denomination }.Where(s => !string.IsNullOrWhiteSpace(s)));
        if (!await dlg.ConfirmAsync(L.T("CatDeleteTitle"), L.F("CatDeleteConfirmFormat", label))) return;

        // Inside the gate, so the delete cannot overlap a reload on the catalogue context.
        await _dbGate.WaitAsync();
        try { await _catalogue.DeleteTypeAsync(item.Id); }
        finally { _dbGate.Release(); }
        // Only the visible card is removed; the page is not reloaded, so it shows one fewer item
        // until the next reload.
        Items.Remove(item);
        if (_detailId == item.Id) DetailVisible = false;
        // Clamped so the count cannot go negative if it was already 0.
        _total = Math.Max(0, _total - 1);
        _sp.GetRequiredService<NotificationService>().Notify(L.T("NotifyTypeDeleted"));
    }

    /// <summary>Opens this type's complete detail page (full legend, images, all fields) — reuses the
    /// shared CoinTypeDetailViewModel, same as the search screen.</summary>
    [RelayCommand]
    private void OpenFullFiche()
    {
        // Does nothing until a detail has been opened, since _detailId is set only by SelectAsync.
        if (_detailId is not { } id) return;
        _navigation.Navigate(ActivatorUtilities.CreateInstance<CoinTypeDetailViewModel>(_sp, id));
    }

    /// <summary>Opens the collection-coin editor pre-filled from this catalogued type: the new coin
    /// links to it (CoinTypeId); the user fills in what only the owner knows.</summary>
    [RelayCommand]
    private void AddDetailToCollection()
    {
        // The type id is passed so the new coin is linked to it.
        if (_detailId is { } id)
            _navigation.Navigate(CollectionCoinEditViewModel.Create(_sp, null, id, null));
    }

    /// <summary>
    /// Blank or null values show as a dash so attribute rows never appear empty.
    /// </summary>
    private static string Dash(string? v) => string.IsNullOrWhiteSpace(v) ? "—" : v;
}
