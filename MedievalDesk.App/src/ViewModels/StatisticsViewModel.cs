/*
 * Builds read-only collector statistics for a view. When the licence is unlocked, the constructor
 * starts a load that reads every owned coin and the catalogue count, then fills formatted totals
 * and chart series. Counts and euro amounts are formatted with French number grouping. Bars groups
 * labels, keeps the most frequent and scales each one to the largest, and Fill replaces the
 * contents of a bound collection. When the licence is locked, no property is loaded and the only
 * action is navigation to the settings view.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MedievalDesk.App.Services;
using MedievalDesk.Core;
using MedievalDesk.Core.Catalogue;
using MedievalDesk.Core.Collection;
using MedievalDesk.Core.Dashboard;
using MedievalDesk.Core.Entities;
using MedievalDesk.Core.Licensing;
using MedievalDesk.Services.Dashboard;
using Microsoft.Extensions.DependencyInjection;

namespace MedievalDesk.App.ViewModels;

/// <summary>
/// Collector statistics — read-only aggregates over the owned collection and the catalogue.
/// </summary>
public partial class StatisticsViewModel : ViewModelBase
{
    /// <summary>
    /// Shared culture for every N0 format, so all counts and amounts use French digit grouping.
    /// </summary>
    private static readonly CultureInfo Fr = CultureInfo.GetCultureInfo("fr-FR");

    /// <summary>Period colours, keyed by period.</summary>
    private static readonly Dictionary<MedievalPeriod, string> PeriodColors = new()
    {
        [MedievalPeriod.Early] = "#B0894F",
        [MedievalPeriod.High] = "#1B2A4A",
        [MedievalPeriod.Late] = "#5B79A8",
        [MedievalPeriod.Unknown] = "#C7CDD6",
    };

    private readonly ICollectionService _collection;
    private readonly ICatalogueService _catalogue;
    private readonly NavigationService _navigation;
    private readonly IServiceProvider _sp;

    public StatisticsViewModel(ICollectionService collection, ICatalogueService catalogue,
        NavigationService navigation, ILicenseEngine license, IServiceProvider sp)
    {
        _collection = collection;
        _catalogue = catalogue;
        _navigation = navigation;
        _sp = sp;
        IsFull = license.State.IsUnlocked;
        // The load is started without awaiting, so the constructor returns before any figure
        // appears. Bindings update through change notifications as LoadAsync assigns each
        // property.
        if (IsFull) _ = LoadAsync();
    }

    /// <summary>The figures need an unlocked licence; false means they are not loaded.</summary>
    public bool IsFull { get; }

    public bool IsDemo => !IsFull;

    /// <summary>
    /// Starts true so the empty state shows until a load reports coins. In demo mode it stays true.
    /// </summary>
    [ObservableProperty] private bool _isEmpty = true;
    [ObservableProperty] private string _collectionCount = "0";
    [ObservableProperty] private string _purchaseTotal = "0 €";
    [ObservableProperty] private string _estimatedTotal = "0 €";
    [ObservableProperty] private string _catalogueCount = "0";
    [ObservableProperty] private string _authorityCount = "0";
    [ObservableProperty] private string _mintCount = "0";

    /// <summary>Collection by medieval period, with the percentage of the holding.</summary>
    public ObservableCollection<PeriodSlice> ByPeriod { get; } = new();

    public ObservableCollection<StatBar> ByMetal { get; } = new();
    public ObservableCollection<StatBar> ByDenomination { get; } = new();

    public ObservableCollection<StatBar> TopAuthorities { get; } = new();

    /// <summary>Purchases by year.</summary>
    public ObservableCollection<StatBar> ExpensesByYear { get; } = new();

    /// <summary>
    /// The toolkit generates ActivateLicenseCommand from this method. It resolves the settings view
    /// model from the container and navigates to it.
    /// </summary>
    [RelayCommand]
    private void ActivateLicense() => _navigation.Navigate(_sp.GetRequiredService<SettingsViewModel>());

    private async Task LoadAsync()
    {
        var coins = await _collection.GetAllAsync();
        var catalogueCount = await _catalogue.CountAsync();

        CatalogueCount = catalogueCount.ToString("N0", Fr);
        IsEmpty = coins.Count == 0;
        CollectionCount = coins.Count.ToString("N0", Fr);
        // A missing price or estimate counts as zero, so both totals reflect only the coins that
        // have a value.
        PurchaseTotal = coins.Sum(c => c.PurchasePrice ?? 0).ToString("N0", Fr) + " €";
        EstimatedTotal = coins.Sum(c => c.EstimatedValue ?? 0).ToString("N0", Fr) + " €";

        // Authority follows the coin's own value, then the coin type's.
        var authorities = coins.Select(c => CatalogTerms.Authority(First(c.Authority, c.CoinType?.Authority))).Where(NotEmpty).ToList();
        // Mints come only from the coin type. Coins with no type or a blank mint are dropped
        // before the distinct count.
        var mints = coins.Select(c => c.CoinType?.Mint).Where(NotEmpty).ToList();
        AuthorityCount = authorities.Distinct().Count().ToString("N0", Fr);
        MintCount = mints.Distinct().Count().ToString("N0", Fr);
        Fill(TopAuthorities, Bars(authorities, 6));

        Fill(ByMetal, Bars(coins.Select(c => CatalogTerms.Material(First(c.Material, c.CoinType?.Material))).Where(NotEmpty), 6));
        Fill(ByDenomination, Bars(coins.Select(c => CatalogTerms.Denomination(First(c.Denomination, c.CoinType?.Denomination))).Where(NotEmpty), 6));

        // Coins without a coin type go to Unknown. All other coins are classified by their type's
        // date range.
        var byPeriod = coins
            .GroupBy(c => c.CoinType == null ? MedievalPeriod.Unknown : MedievalPeriods.Classify(c.CoinType.DateFrom, c.CoinType.DateTo))
            .Select(g => (Period: g.Key, Count: g.Count()))
            .OrderByDescending(x => x.Count)
            .ToList();
        // Every coin falls into exactly one group, so this equals the coin count. For example, 3
        // coins out of 8 give 37.5.
        var periodTotal = byPeriod.Sum(x => x.Count);
        ByPeriod.Clear();
        foreach (var p in byPeriod)
            ByPeriod.Add(new PeriodSlice(L.T(DashboardService.PeriodKey(p.Period)), p.Count,
                periodTotal == 0 ? 0 : Math.Round(100.0 * p.Count / periodTotal, 1),
                PeriodColors[p.Period]));

        // Coins without a purchase date are skipped, and a missing price adds zero to its year.
        var byYear = coins.Where(c => c.PurchaseDate is not null)
            .GroupBy(c => c.PurchaseDate!.Value.Year)
            .Select(g => (Year: g.Key, Total: g.Sum(c => c.PurchasePrice ?? 0)))
            .OrderBy(x => x.Year).ToList();
        // Each year's bar is scaled to the highest yearly total. For example, totals of 200 and 50
        // give widths of 100 and 25. The result is zero when every price is missing, and the guard
        // then gives zero width.
        var maxYear = byYear.Count > 0 ? byYear.Max(x => x.Total) : 0m;
        ExpensesByYear.Clear();
        foreach (var (year, total) in byYear)
            ExpensesByYear.Add(new StatBar(year.ToString(), total.ToString("N0", Fr) + " €",
                maxYear == 0 ? 0 : (double)(100m * total / maxYear)));
    }

    /// <summary>
    /// Counts identical labels and keeps the `take` most frequent. Widths are relative to the top
    /// count, so counts of 4 and 2 give 100 and 50. Because the sort is stable, tied labels keep
    /// their order of first appearance.
    /// </summary>
    private static List<StatBar> Bars(IEnumerable<string> values, int take)
    {
        var grouped = values.GroupBy(v => v).Select(g => (Label: g.Key, Count: g.Count()))
            .OrderByDescending(x => x.Count).Take(take).ToList();
        var max = grouped.Count > 0 ? grouped.Max(x => x.Count) : 1;
        return grouped.Select(g => new StatBar(g.Label, g.Count.ToString(Fr),
            max == 0 ? 0 : 100d * g.Count / max)).ToList();
    }

    /// <summary>
    /// Clears and refills the existing instance rather than replacing it, so bound views keep the
    /// same collection and receive per-item notifications.
    /// </summary>
    private static void Fill(ObservableCollection<StatBar> target, List<StatBar> items)
    {
        target.Clear();
        foreach (var b in items) target.Add(b);
    }

    /// <summary>
    /// Drops null, empty and whitespace-only labels.
    /// </summary>
    private static bool NotEmpty(string? s) => !string.IsNullOrWhiteSpace(s);

    /// The coin's own value first, falling back to the coin type's.
    private static string? First(string? a, string? b) => string.IsNullOrWhiteSpace(a) ? b : a;
}

/// <summary>A data source with its licence and address.</summary>
public record SourceInfo(string Name, string License, string Url);
