/*
 * Checks the pre-split database schema and DbSplitMigrator, which turns one medievaldesk.db into a
 * catalogue file and a user file. Tables lists user tables straight from sqlite_master.
 * CreatePreSplit fills a migrated pre-split file with a type, its picture and reference, a coin
 * with its own picture, and a tray. The split test then reads each new file through its own
 * context, writes new rows, reruns the split and exercises CatalogueService on the split
 * catalogue.
 */
using MedievalDesk.Core;
using MedievalDesk.Core.Entities;
using MedievalDesk.Data;
using MedievalDesk.Services.Catalogue;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace MedievalDesk.Tests;

public class DataTests
{
    /// <summary>
    /// Kept in alphabetical order to match ORDER BY name in Tables, since Assert.Equal compares the
    /// sequences item by item.
    /// </summary>
    private static readonly string[] NineTables =
        ["CoinReferences", "CoinTypes", "CollectionCoins", "ExternalIdentifiers", "ImageAssets", "ProvenanceEvents", "SourceRecords", "Trays", "ValuationEntries"];

    internal static List<string> Tables(string path)
    {
        // Pooling=False closes the file handle on dispose, so tests can delete or recheck the file
        // right after.
        using var cn = new SqliteConnection($"Data Source={path};Pooling=False");
        cn.Open();
        using var cmd = cn.CreateCommand();
        // Underscores are escaped because _ is a LIKE wildcard. The query skips tables starting
        // with two underscores, such as __EFMigrationsHistory, and SQLite's internal sqlite
        // tables.
        cmd.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE '\\_\\_%' ESCAPE '\\' AND name NOT LIKE 'sqlite%' ORDER BY name";
        using var r = cmd.ExecuteReader();
        var names = new List<string>();
        while (r.Read()) names.Add(r.GetString(0));
        return names;
    }

    /// <summary>
    /// A pre-split database made through InitialCreate with a type and a reference, a coin with two
    /// pictures and a tray.
    /// </summary>
    internal static (Guid TypeId, Guid CoinId) CreatePreSplit(TestData data)
    {
        using var db = data.PreSplit();
        // Migrate applies the migrations rather than EnsureCreated, so the file has the schema
        // InitialCreate builds.
        db.Database.Migrate();
        var type = new CoinType { Authority = "Roi de France", Denomination = "Gros tournois", DateFrom = 1266, CatalogCode = "GT" };
        type.Images.Add(new ImageAsset { Side = ImageSide.Obverse, LocalPath = "type.jpg" });
        type.References.Add(new CoinReference { Catalogue = "Dy", Reference = "198" });
        // The coin refers to the type through its navigation, so one SaveChanges inserts the type
        // with its image and reference as well as the coin with its image.
        var coin = new CollectionCoin { CoinType = type, InventoryNumber = "MD-001" };
        coin.Images.Add(new ImageAsset { Side = ImageSide.Obverse, LocalPath = "coin.jpg", IsUserOwned = true });
        db.CollectionCoins.Add(coin);
        db.Trays.Add(new Tray { Name = "A", Rows = 4, Columns = 6 });
        db.SaveChanges();
        return (type.Id, coin.Id);
    }

    [Fact]
    public void InitialCreate_creates_the_nine_tables_that_Down_drops()
    {
        using var data = new TestData();
        using (var db = data.PreSplit())
        {
            db.Database.Migrate();
            Assert.Equal(NineTables, Tables(data.PathOf("medievaldesk.db")));
            // Migrating to "0" reverts every applied migration, running each Down.
            db.GetService<Microsoft.EntityFrameworkCore.Migrations.IMigrator>().Migrate("0");
        }
        Assert.Empty(Tables(data.PathOf("medievaldesk.db")));
    }

    [Fact]
    public async Task Split_gives_a_catalogue_file_and_a_user_file_that_the_contexts_read()
    {
        using var data = new TestData();
        var (typeId, coinId) = CreatePreSplit(data);

        // The arguments are the source file, the catalogue target and the user target.
        DbSplitMigrator.SplitIfNeeded(data.PathOf("medievaldesk.db"), data.PathOf("catalog.db"), data.PathOf("user.db"));

        Assert.False(File.Exists(data.PathOf("medievaldesk.db")));
        // The source file is expected to be gone, with a .pre-split.bak backup beside it.
        Assert.True(File.Exists(data.PathOf("medievaldesk.db.pre-split.bak")));
        Assert.DoesNotContain("CollectionCoins", Tables(data.PathOf("catalog.db")));
        Assert.DoesNotContain("Trays", Tables(data.PathOf("catalog.db")));
        Assert.DoesNotContain("CoinTypes", Tables(data.PathOf("user.db")));
        // The user file gains a Wishlist table that the nine pre-split tables lack.
        Assert.Contains("Wishlist", Tables(data.PathOf("user.db")));

        using (var catalog = data.Catalog())
        {
            var type = catalog.CoinTypes.Include(t => t.Images).Single();
            Assert.Equal(typeId, type.Id);
            Assert.Equal("type.jpg", Assert.Single(type.Images).LocalPath);
        }
        using (var user = data.User())
        {
            var coin = user.CollectionCoins.Include(c => c.Images).Single();
            // The coin keeps its Id, and its CoinTypeId still names the type, which now sits in
            // the other file.
            Assert.Equal((coinId, typeId), (coin.Id, coin.CoinTypeId!.Value));
            Assert.Equal("coin.jpg", Assert.Single(coin.Images).LocalPath);
            // The user file takes new rows although CoinTypes is now in the other file.
            user.CollectionCoins.Add(new CollectionCoin { CoinTypeId = typeId, Images = { new ImageAsset { LocalPath = "b.jpg" } } });
            user.Wishlist.Add(new WishlistEntry { CoinTypeId = typeId });
            user.SaveChanges();
        }

        // A second run leaves the split files alone.
        File.Copy(data.PathOf("medievaldesk.db.pre-split.bak"), data.PathOf("medievaldesk.db"));
        DbSplitMigrator.SplitIfNeeded(data.PathOf("medievaldesk.db"), data.PathOf("catalog.db"), data.PathOf("user.db"));
        using (var user = data.User()) Assert.Equal(2, user.CollectionCoins.Count());

        // The split catalogue takes a new type picture and lets a type go with its dependent rows.
        var service = new CatalogueService(data.Catalog());
        await service.SetTypeImageAsync(typeId, ImageSide.Obverse, new ImageAsset { LocalPath = "new.jpg" });
        Assert.Equal("new.jpg", Assert.Single((await service.GetByIdAsync(typeId))!.Images).LocalPath);
        await service.DeleteTypeAsync(typeId);
        // Types, image assets and references all drop to zero after the delete.
        using (var catalog = data.Catalog())
            Assert.Equal((0, 0, 0), (catalog.CoinTypes.Count(), catalog.ImageAssets.Count(), catalog.CoinReferences.Count()));
    }
}
