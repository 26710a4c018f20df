using System.Reflection;
using MedievalDesk.App.Services;
using MedievalDesk.App.ViewModels;
using MedievalDesk.Core.Catalogue;
using MedievalDesk.Core.Collection;
using MedievalDesk.Core.Dashboard;
using MedievalDesk.Core.Entities;
using MedievalDesk.Core.Images;
using MedievalDesk.Core.Licensing;
using MedievalDesk.Core.Search;
using MedievalDesk.Data;
using MedievalDesk.Import.Medieval;
using MedievalDesk.Services.Catalogue;
using MedievalDesk.Services.Collection;
using MedievalDesk.Services.Dashboard;
using MedievalDesk.Services.Images;
using MedievalDesk.Services.Licensing;
using MedievalDesk.Services.Search;
using MedievalDesk.Stubs.Licensing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace MedievalDesk.App;

/// <summary>
/// Prepares the data folder and builds the services; the start and the tests share it.
/// </summary>
public static class Composition
{
    /// <summary>
    /// The data folder in use; relative picture paths resolve against it.
    /// </summary>
    public static string DataDir { get; private set; } = DefaultDataDir;

    public static string DefaultDataDir
        => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "MedievalDesk");

    /// <summary>
    /// Splits a pre-split medievaldesk.db, creates the catalogue (with its search index) and the
    /// user file, fills an empty catalogue from the sample and registers every service;
    /// overrides may replace a registration, as tests do with the dialogs.
    /// </summary>
    public static ServiceProvider Create(string dataDir, Action<IServiceCollection>? overrides = null)
    {
        DataDir = dataDir;
        Directory.CreateDirectory(dataDir);
        var catalogPath = Path.Combine(dataDir, "catalog.db");
        var userPath = Path.Combine(dataDir, "user.db");
        DbSplitMigrator.SplitIfNeeded(Path.Combine(dataDir, "medievaldesk.db"), catalogPath, userPath);

        CoinType.IsEnglishProvider = () => L.IsEnglish;

        var services = new ServiceCollection();
        // Transient contexts: each screen's services get contexts of their own.
        services.AddDbContext<CatalogDbContext>(o => o.UseSqlite($"Data Source={catalogPath}"), ServiceLifetime.Transient);
        services.AddDbContext<UserDbContext>(o => o.UseSqlite($"Data Source={userPath};Foreign Keys=False"), ServiceLifetime.Transient);

        services.AddTransient<ICatalogueService, CatalogueService>();
        services.AddTransient<ISearchService, SearchService>();
        services.AddTransient<ICollectionService, CollectionService>();
        services.AddTransient<IWishlistService, WishlistService>();
        services.AddTransient<ITickerInsightsService, TickerInsightsService>();
        services.AddSingleton<IImageStorage>(new ImageStorage(dataDir));

        services.AddSingleton<ILicenseStore>(new LicenseStore(dataDir));
        services.AddSingleton<ILicenseTokenVerifier, LicenseTokenVerifier>();
        services.AddSingleton<ILicenseServerClient, LicenseServerClient>();
        services.AddSingleton<IDeviceFingerprintService, DeviceFingerprintService>();
        services.AddSingleton<ILicenseEngine, LicenseEngine>();

        services.AddSingleton<NavigationService>();
        services.AddSingleton<DialogService>();
        services.AddSingleton<NotificationService>();

        services.AddSingleton<MainWindowViewModel>();
        services.AddTransient<CatalogueViewModel>();
        services.AddTransient<CollectionViewModel>();
        services.AddTransient<ExchangesViewModel>();
        services.AddTransient<StatisticsViewModel>();
        services.AddTransient<SettingsViewModel>();

        overrides?.Invoke(services);
        var sp = services.BuildServiceProvider();
        using (var catalog = sp.GetRequiredService<CatalogDbContext>())
        {
            EnsureSchema(catalog);
            SearchService.EnsureIndex(catalog);
            if (!catalog.CoinTypes.Any()) ImportSample(catalog);
        }
        using (var user = sp.GetRequiredService<UserDbContext>()) EnsureSchema(user);
        return sp;
    }

    /// <summary>
    /// Creates the tables and indexes the model has and the file lacks; a file made by the split
    /// keeps its tables and gains the new ones.
    /// </summary>
    private static void EnsureSchema(DbContext db)
        => db.Database.ExecuteSqlRaw(db.Database.GenerateCreateScript()
            .Replace("CREATE TABLE ", "CREATE TABLE IF NOT EXISTS ")
            .Replace("CREATE INDEX ", "CREATE INDEX IF NOT EXISTS ")
            .Replace("CREATE UNIQUE INDEX ", "CREATE UNIQUE INDEX IF NOT EXISTS "));

    private static void ImportSample(CatalogDbContext catalog)
    {
        using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MedievalDesk.App.SampleCatalogue.csv")!;
        var result = MedievalCatalogCsvImporter.Import(new StreamReader(stream).ReadToEnd());
        catalog.CoinTypes.AddRange(result.Types);
        catalog.SaveChanges();
        Console.WriteLine(result.Report.ToSummary());
    }
}
