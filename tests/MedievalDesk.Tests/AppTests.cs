/*
 * Drives the desktop program end to end through its view models, with a real service container
 * built over a temporary data folder. Each test resolves screens from that container, acts on
 * their properties and commands, waits for the background loads with TestData.Until, and then
 * checks the screens, the notification message and the stored data. Dialogs are answered by
 * ScriptedDialogs, so confirmations and picture picks need no user. Expected texts are French,
 * because the shared Localizer is set to fr-FR before each test and again afterwards.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using DeskSuite.Localization;
using MedievalDesk.App;
using MedievalDesk.App.Services;
using MedievalDesk.App.ViewModels;
using MedievalDesk.Core;
using MedievalDesk.Core.Catalogue;
using MedievalDesk.Core.Entities;
using MedievalDesk.Core.Licensing;
using MedievalDesk.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace MedievalDesk.Tests;

public class AppTests : IDisposable
{
    private readonly TestData _data = new();
    private readonly ScriptedDialogs _dialogs = new();
    private ServiceProvider? _sp;

    /// <summary>
    /// Localizer.Current is static and shared by all tests, so the culture is set here and put back
    /// in Dispose after tests that switch to English.
    /// </summary>
    public AppTests() => Localizer.Current.Culture = CultureInfo.GetCultureInfo("fr-FR");

    /// <summary>
    /// The container is built on first use, not in the constructor, so a test can prepare the data
    /// folder first. The PreSplit test relies on this order. The scripted dialogs are registered as
    /// the DialogService.
    /// </summary>
    private ServiceProvider Sp => _sp ??= Composition.Create(_data.Dir, s => s.AddSingleton<DialogService>(_dialogs));
    private NavigationService Navigation => Sp.GetRequiredService<NavigationService>();
    /// <summary>
    /// This reads whatever the notification service shows at the moment, which is how failed saves
    /// report their reason.
    /// </summary>
    private string? Notice => Sp.GetRequiredService<NotificationService>().Message;

    public void Dispose()
    {
        _sp?.Dispose();
        Localizer.Current.Culture = CultureInfo.GetCultureInfo("fr-FR");
        _data.Dispose();
    }

    /// <summary>
    /// Answers the dialogs as a user would.
    /// </summary>
    private sealed class ScriptedDialogs : DialogService
    {
        /// <summary>
        /// With the default true every confirmation is accepted. Picture stays null until a test
        /// sets it, which acts like a cancelled picker.
        /// </summary>
        public bool Answer { get; set; } = true;
        public string? Picture { get; set; }
        public override Task<bool> ConfirmAsync(string title, string message) => Task.FromResult(Answer);
        public override Task<string?> PickImageAsync(string title) => Task.FromResult(Picture);
    }

    /// <summary>
    /// The wait ends only when the count matches and no load is running. The default of 7 is the
    /// number of catalogue types present at start, as asserted in the first test.
    /// </summary>
    private async Task<CatalogueViewModel> CatalogueAsync(int expected = 7)
    {
        var vm = Sp.GetRequiredService<CatalogueViewModel>();
        await TestData.Until(() => vm.Items.Count == expected && !vm.IsBusy);
        return vm;
    }

    /// <summary>
    /// A real 64×64 PNG is needed because pictures are stored only if SkiaSharp can decode them.
    /// </summary>
    private string Picture()
    {
        using var bitmap = new SkiaSharp.SKBitmap(64, 64);
        using var png = bitmap.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100);
        var path = _data.PathOf("photo.png");
        File.WriteAllBytes(path, png.ToArray());
        return path;
    }

    [Fact]
    public async Task Start_splits_a_pre_split_database_fills_the_sample_and_resolves_every_screen()
    {
        // The old single database is created and given a coin before the container exists, so
        // startup finds it in the old layout.
        using (var old = _data.PreSplit())
        {
            old.Database.Migrate();
            old.CollectionCoins.Add(new CollectionCoin { InventoryNumber = "MD-0007" });
            old.SaveChanges();
        }

        // Resolving the container runs startup, which must split the database and leave a
        // .pre-split.bak copy.
        var sp = Sp;

        Assert.True(File.Exists(_data.PathOf("medievaldesk.db.pre-split.bak")));
        using (var catalog = sp.GetRequiredService<CatalogDbContext>())
        {
            Assert.Equal(7, catalog.CoinTypes.Count());
            Assert.Equal("GB-ENG-E1-PEN", catalog.CatalogCoinVariants.Include(v => v.CoinType).Single().CoinType!.CatalogCode);
        }
        // The coin written before the split must come back through the collection service, while
        // the seven types are read through CatalogDbContext.
        Assert.Equal("MD-0007", Assert.Single(await sp.GetRequiredService<Core.Collection.ICollectionService>().GetAllAsync()).InventoryNumber);
        Assert.Equal("MedievalDesk 0.2.3", sp.GetRequiredService<MainWindowViewModel>().Title);
        // Each screen type must resolve to an instance of itself.
        foreach (var screen in new[] { typeof(CatalogueViewModel), typeof(CollectionViewModel), typeof(ExchangesViewModel), typeof(StatisticsViewModel), typeof(SettingsViewModel) })
            Assert.IsType(screen, sp.GetRequiredService(screen));
        await CatalogueAsync();
    }

    [Fact]
    public void Every_key_used_in_code_and_views_is_in_both_languages()
    {
        // The folders are walked upward from the test binaries until one holds MedievalDesk.sln,
        // so that the program's source can be read.
        var root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "MedievalDesk.sln"))) root = Path.GetDirectoryName(root)!;
        var keys = new HashSet<string>();
        foreach (var file in Directory.EnumerateFiles(Path.Combine(root, "MedievalDesk.App", "src"), "*", SearchOption.AllDirectories))
        {
            var text = File.ReadAllText(file);
            // In .axaml views the keys appear as {l:T Key}. In .cs files they appear as the first
            // argument of L.T or L.F, or as any literal that starts with Field or Edit followed by
            // a capital letter. The key is taken from whichever group matched.
            var pattern = file.EndsWith(".axaml") ? @"\{l:T (\w+)\}" : file.EndsWith(".cs") ? @"L\.[TF]\(""(\w+)""[,)]|""((?:Field|Edit)[A-Z]\w*)""" : null;
            if (pattern is null) continue;
            foreach (Match m in Regex.Matches(text, pattern)) keys.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
        }
        // These keys are built at run time from enum names, so they never appear as literals in
        // the source and must be added here, for example Period plus a period name.
        keys.UnionWith(Enum.GetNames<CoinStatus>().Select(s => "Status" + s));
        keys.UnionWith(Enum.GetValues<MedievalPeriod>().Select(Services.Dashboard.DashboardService.PeriodKey));
        keys.UnionWith(Enum.GetNames<LicenseMode>().Select(s => "LicenseMode" + s));

        // If the count is not above 150, the patterns have stopped finding keys, and an empty
        // check would pass for nothing.
        Assert.True(keys.Count > 150);
        // A key that is absent or blank in either table lands in the list, so a failure names the
        // missing keys.
        Assert.Equal(Array.Empty<string>(), keys.Where(k => string.IsNullOrWhiteSpace(Strings.French.GetValueOrDefault(k)) || string.IsNullOrWhiteSpace(Strings.English.GetValueOrDefault(k))));
    }

    [Fact]
    public async Task Labels_follow_the_ui_language()
    {
        var vm = await CatalogueAsync();
        var penny = vm.Items.Single(i => i.Denomination == "Penny");
        Assert.Equal(("Édouard Ier", "Roi d'Angleterre"), (penny.Authority, penny.TitleLabel));

        // Only the culture changes, and the catalogue is resolved again. Names, titles, materials,
        // filter options and the summary must all come back in English.
        Localizer.Current.Culture = CultureInfo.GetCultureInfo("en-GB");
        var english = await CatalogueAsync();
        penny = english.Items.Single(i => i.Denomination == "Penny");
        Assert.Equal(("Edward I", "King of England", "Silver"), (penny.Authority, penny.TitleLabel, penny.Material));
        Assert.Equal("All metals", english.MaterialOptions[0]);
        Assert.Contains("Gold", english.MaterialOptions);
        Assert.Equal("7 types", english.ResultSummary);
    }

    [Fact]
    public async Task Catalogue_pages_filters_resets_and_searches()
    {
        using (var catalog = Sp.GetRequiredService<CatalogDbContext>())
        {
            // Twenty extra types bring the total to 27. CatalogueAsync(25) shows that the default
            // page holds 25, which leaves 2 on page 2.
            catalog.CoinTypes.AddRange(Enumerable.Range(1, 20).Select(i => new CoinType { Authority = "Comte de Blois", Denomination = "Denier", Material = "Argent", DateFrom = 1000 + i }));
            catalog.SaveChanges();
        }
        var vm = await CatalogueAsync(25);
        Assert.Equal(("27 types", "Page 1 sur 2", false, true), (vm.ResultSummary, vm.PageInfo, vm.CanPrev, vm.CanNext));

        vm.NextPageCommand.Execute(null);
        await TestData.Until(() => vm.Items.Count == 2 && vm.PageInfo == "Page 2 sur 2");

        // Filtering by gold leaves 3 types, and adding the thirteenth century leaves 2. Each
        // filter reloads in the background.
        vm.SelectedMaterial = "Or";
        await TestData.Until(() => vm.ResultSummary == "3 types");
        Assert.Equal(3, vm.Items.Count);
        vm.SelectedCentury = vm.CenturyOptions.Single(c => c == "XIIIe siècle");
        await TestData.Until(() => vm.ResultSummary == "2 types" && !vm.IsBusy);

        // After the filters are reset, the page size Tout shows all 27 on one page, which the page
        // info reports as 27 affichés.
        vm.ResetFiltersCommand.Execute(null);
        vm.SelectedPageSize = "Tout";
        await TestData.Until(() => vm.Items.Count == 27 && vm.PageInfo == "27 affichés" && !vm.IsBusy);

        vm.Query = "penny";
        await TestData.Until(() => vm.ResultSummary == "1 résultat(s) pour « penny »");
        Assert.Equal("Penny", Assert.Single(vm.Items).Denomination);
    }

    [Fact]
    public async Task Detail_wishlist_and_delete_work_on_the_cards()
    {
        var vm = await CatalogueAsync();
        var florin = vm.Items.Single(i => i.Denomination == "Florin");

        // Selecting a card opens the detail panel on tab 0 and marks the card as selected. Tab "2"
        // shows the obverse legend, and the zoom is expected to stay hidden.
        await vm.SelectAsync(florin);
        Assert.True(vm.DetailVisible && florin.IsSelected && vm.HasDetailDescription);
        Assert.Equal(("Commune de Florence", "Or", "CNI", 0), (vm.DetailTitle, vm.DetailMaterial, vm.DetailReference, vm.DetailTab));
        Assert.Contains("Lis de Florence", vm.DetailDescription);
        vm.SelectTabCommand.Execute("2");
        Assert.Equal(("+FLOR ENTIA", 2), (vm.DetailObverseLegend, vm.DetailTab));
        vm.ShowZoomCommand.Execute(null);
        Assert.False(vm.ZoomVisible);

        var wishlist = Sp.GetRequiredService<IWishlistService>();
        await vm.ToggleWishlistAsync(florin);
        Assert.True(florin.IsWanted && await wishlist.IsWantedAsync(florin.Id));
        // Changing the page size reloads the cards. The flag must survive the reload, since it is
        // read back from the wishlist service.
        vm.SelectedPageSize = "50";
        await TestData.Until(() => vm.Items.Count == 7 && !vm.IsBusy);
        Assert.True(vm.Items.Single(i => i.Id == florin.Id).IsWanted);
        await vm.ToggleWishlistAsync(vm.Items.Single(i => i.Id == florin.Id));
        Assert.False(await wishlist.IsWantedAsync(florin.Id));

        // The reload replaced the card objects, so the florin card is looked up again before it is
        // deleted.
        florin = vm.Items.Single(i => i.Id == florin.Id);
        // A declined confirmation must leave all 7 types in place. Only the accepted one deletes
        // the type and posts the notice.
        _dialogs.Answer = false;
        await vm.DeleteTypeAsync(florin);
        Assert.Equal(7, vm.Items.Count);
        _dialogs.Answer = true;
        await vm.DeleteTypeAsync(florin);
        Assert.Equal(6, vm.Items.Count);
        Assert.Equal("Type supprimé.", Notice);
        Assert.Null(await Sp.GetRequiredService<ICatalogueService>().GetByIdAsync(florin.Id));
    }

    [Fact]
    public async Task Full_fiche_opens_in_catalogue_and_edits_the_type()
    {
        var vm = await CatalogueAsync();
        Navigation.Navigate(vm);
        await vm.SelectAsync(vm.Items.Single(i => i.Denomination == "Florin"));
        vm.OpenFullFicheCommand.Execute(null);
        var fiche = Assert.IsType<CoinTypeDetailViewModel>(Navigation.Current);
        await fiche.Loaded;
        Assert.Contains(fiche.Rows, r => r.Value == "République de Florence");

        fiche.EditCommand.Execute(null);
        var edit = Assert.IsType<CoinTypeEditViewModel>(Navigation.Current);
        await edit.Loaded;
        Assert.Equal(DenominationCatalog.All, edit.DenominationSuggestions);
        Assert.Equal(["Argent", "Billon", "Or"], edit.MaterialSuggestions);
        // A weight of 3,5x cannot be parsed. The save is refused, the notice quotes the bad text
        // and the editor stays open.
        edit.WeightText = "3,5x";
        edit.DateFromText = "1253";
        await edit.SaveCommand.ExecuteAsync(null);
        Assert.Contains("3,5x", Notice);
        Assert.Same(edit, Navigation.Current);

        // With the French culture, 3,54 is read as 3.54 grams.
        edit.WeightText = "3,54";
        edit.Description = "Florin d'or";
        edit.PrimaryReference = "CNI";
        edit.SecondaryReference = "MEC 12";
        edit.OtherReferences = "";
        edit.DieAxisText = "6";
        _dialogs.Picture = Picture();
        await edit.ReplaceObverseImageCommand.ExecuteAsync(null);
        await edit.SaveCommand.ExecuteAsync(null);
        Assert.Same(fiche, Navigation.Current);

        var type = (await Sp.GetRequiredService<ICatalogueService>().GetByIdAsync(fiche.Id))!;
        // The editor fields map onto these properties: the description to
        // FrenchDisplayDescription, the secondary reference to RicReference, and the empty other
        // references to a null CrawfordReference.
        Assert.Equal((3.54m, 1253, 6, "Florin d'or", "MEC 12", null), (type.WeightGrams!.Value, type.DateFrom!.Value, type.AxisHours!.Value, type.FrenchDisplayDescription, type.RicReference, type.CrawfordReference));
        var obverse = type.Images.Single(i => i.Side == ImageSide.Obverse).LocalPath;
        // LocalPath is relative to the data folder, so it is resolved through TestData before the
        // file check.
        Assert.True(File.Exists(_data.PathOf(obverse)));
        // The fiche refreshes in the background after the save, so the test waits instead of
        // asserting at once.
        await TestData.Until(() => fiche.ObverseImagePath == obverse);
        Assert.Equal(obverse, (await CatalogueAsync()).Items.Single(i => i.Id == fiche.Id).ImagePath);

        // Opening the type in the catalogue filters it by its historical entity, which leaves
        // exactly one card.
        fiche.OpenInCatalogueCommand.Execute(null);
        var filtered = Assert.IsType<CatalogueViewModel>(Navigation.Current);
        await TestData.Until(() => filtered.Items.Count == 1 && !filtered.IsBusy);
        Assert.Equal("République de Florence", filtered.SelectedHistoricalEntity);
    }

    [Fact]
    public async Task A_catalogued_type_joins_the_collection_and_the_exchanges()
    {
        var vm = await CatalogueAsync();
        Navigation.Navigate(vm);
        var penny = vm.Items.Single(i => i.Denomination == "Penny");
        await vm.SelectAsync(penny);
        vm.AddDetailToCollectionCommand.Execute(null);
        var editor = Assert.IsType<CollectionCoinEditViewModel>(Navigation.Current);
        await editor.Loaded;
        // The new coin's editor is filled from the type. Authority shows the title label, while
        // the ruler's name leads TypeTitle.
        Assert.Equal(("Roi d'Angleterre", "Penny", "Argent", true), (editor.Authority, editor.Denomination, editor.Material, editor.IsNew));
        Assert.StartsWith("Édouard Ier — Penny", editor.TypeTitle);

        editor.InventoryNumber = "MD-0001";
        // A price of 12x cannot be parsed, so the notice names it and nothing is stored.
        editor.PurchasePriceText = "12x";
        await editor.SaveCommand.ExecuteAsync(null);
        Assert.Contains("12x", Notice);
        Assert.Empty(await Sp.GetRequiredService<Core.Collection.ICollectionService>().GetAllAsync());

        editor.PurchasePriceText = "120";
        // The date must be in AAAA-MM-JJ form. Hier is rejected with the full message and again
        // nothing is stored.
        editor.PurchaseDateText = "hier";
        await editor.SaveCommand.ExecuteAsync(null);
        Assert.Equal("Date d'achat : « hier » n'est pas une date valide (AAAA-MM-JJ) ; rien n'a été enregistré.", Notice);
        Assert.Empty(await Sp.GetRequiredService<Core.Collection.ICollectionService>().GetAllAsync());

        editor.PurchaseDateText = "2024-05-18";
        _dialogs.Picture = Picture();
        await editor.ReplaceObverseImageCommand.ExecuteAsync(null);
        // A successful save goes back to the catalogue. The type's card then takes the coin's
        // obverse picture as its image.
        await editor.SaveCommand.ExecuteAsync(null);
        Assert.Same(vm, Navigation.Current);
        await TestData.Until(() => vm.Items.Single(i => i.Id == penny.Id).ImagePath == editor.ObverseImagePath && !vm.IsBusy);

        var collection = Sp.GetRequiredService<CollectionViewModel>();
        await collection.Loaded;
        var item = Assert.Single(collection.Items);
        Assert.Equal(("MD-0001", "Roi d'Angleterre", "Possédée"), (item.InventoryNumber, item.Title, item.Status));
        Assert.Equal("Édouard Ier", item.Coin.CoinType!.Ruler);

        var exchanges = Sp.GetRequiredService<ExchangesViewModel>();
        // A non-empty summary shows that the exchanges have loaded. At that point the new coin,
        // which is owned and not offered, is not among them.
        await TestData.Until(() => exchanges.Summary != "");
        Assert.True(exchanges.IsEmpty);

        Navigation.Navigate(exchanges);
        // The screen to return to is the current one, exchanges, because it was navigated to
        // before the coin was opened.
        collection.Open(item);
        var again = Assert.IsType<CollectionCoinEditViewModel>(Navigation.Current);
        await again.Loaded;
        // The stored price reads back as 120.0 and the date as 2024-05-18.
        Assert.Equal(("MD-0001", "120.0", "2024-05-18"), (again.InventoryNumber, again.PurchasePriceText, again.PurchaseDateText));
        // Setting the status to ForSale puts the coin in the exchanges list after the save.
        again.StatusIndex = (int)CoinStatus.ForSale;
        await again.SaveCommand.ExecuteAsync(null);
        Assert.Same(exchanges, Navigation.Current);
        await TestData.Until(() => exchanges.Items.Count == 1);
        Assert.Equal("1 à l'échange", exchanges.Summary);

        exchanges.Open(exchanges.Items[0]);
        var forSale = Assert.IsType<CollectionCoinEditViewModel>(Navigation.Current);
        await forSale.Loaded;
        // Deleting the coin must also remove its stored obverse picture from disk.
        await forSale.DeleteCommand.ExecuteAsync(null);
        await TestData.Until(() => exchanges.Items.Count == 0);
        Assert.False(File.Exists(_data.PathOf(again.ObverseImagePath!)));
        exchanges.OpenCollectionCommand.Execute(null);
        Assert.IsType<CollectionViewModel>(Navigation.Current);
    }

    [Fact]
    public async Task Statistics_stay_in_demo_and_activation_is_refused()
    {
        // A priced coin is added, yet in demo mode the statistics must show zero for both counts
        // even after a short wait.
        await Sp.GetRequiredService<Core.Collection.ICollectionService>().AddAsync(new CollectionCoin { PurchasePrice = 50m });
        var stats = Sp.GetRequiredService<StatisticsViewModel>();
        Assert.True(stats.IsDemo);
        await Task.Delay(200);
        Assert.Equal(("0", "0"), (stats.CollectionCount, stats.CatalogueCount));

        stats.ActivateLicenseCommand.Execute(null);
        var settings = Assert.IsType<SettingsViewModel>(Navigation.Current);
        Assert.Equal("Mode : démonstration", settings.ModeLabel);
        // Empty email and key are refused before the server is asked.
        await settings.ActivateCommand.ExecuteAsync(null);
        Assert.Equal("Activation refusée. L'adresse e-mail et la clé sont requises.", settings.ResultMessage);
        settings.Email = "collector@example.org";
        settings.Key = "ABCD-1234";
        // With credentials filled in, the server refuses. The engine stays Locked and the
        // statistics stay in demo.
        await settings.ActivateCommand.ExecuteAsync(null);
        Assert.Equal("Activation refusée. Le serveur de licences a refusé la demande.", settings.ResultMessage);
        Assert.Equal(LicenseMode.Locked, Sp.GetRequiredService<ILicenseEngine>().Mode);
        Assert.True(Sp.GetRequiredService<StatisticsViewModel>().IsDemo);
    }
}
