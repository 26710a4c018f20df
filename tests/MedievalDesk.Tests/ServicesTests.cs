/*
 * Covers the search, collection, image storage, provenance, wishlist and licensing services over
 * the temporary files in TestData. Collection and wishlist services take a user context and a
 * catalogue context, because coins and their types live in different files. SeedType first writes
 * a type to the catalogue through a short-lived context. Picture writes real PNG files with
 * SkiaSharp so image storage has something to decode, and Engine builds a license engine whose
 * store sits in the temp folder.
 */
using MedievalDesk.Core;
using MedievalDesk.Core.Entities;
using MedievalDesk.Core.Licensing;
using MedievalDesk.Services.Catalogue;
using MedievalDesk.Services.Collection;
using MedievalDesk.Services.Images;
using MedievalDesk.Services.Licensing;
using MedievalDesk.Services.Search;
using MedievalDesk.Stubs.Licensing;
using Microsoft.EntityFrameworkCore;

namespace MedievalDesk.Tests;

public class ServicesTests : IDisposable
{
    private readonly TestData _data = new();

    public void Dispose() => _data.Dispose();

    private CoinType SeedType(string authority = "Roi de France", string denomination = "Gros tournois")
    {
        // The context is disposed on return; the returned type is detached but keeps its Id.
        using var db = _data.Catalog();
        db.Database.EnsureCreated();
        var type = new CoinType { Authority = authority, Denomination = denomination, Mint = "Tours", DateFrom = 1266 };
        db.CoinTypes.Add(type);
        db.SaveChanges();
        return type;
    }

    private (CollectionService Service, ImageStorage Images) Collection()
    {
        var user = _data.User();
        user.Database.EnsureCreated();
        var images = new ImageStorage(_data.Dir);
        // Image storage is rooted at the temp folder, so its LocalPaths resolve through PathOf.
        return (new CollectionService(user, _data.Catalog(), images), images);
    }

    private string Picture(string name, int width, int height)
    {
        // A blank bitmap of the given size is encoded as PNG; only the width and height matter to
        // the tests.
        using var bitmap = new SkiaSharp.SKBitmap(width, height);
        using var data = bitmap.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100);
        var path = _data.PathOf(name);
        File.WriteAllBytes(path, data.ToArray());
        return path;
    }

    [Fact]
    public async Task Search_uses_the_index_kept_by_the_triggers()
    {
        var gros = SeedType();
        var db = _data.Catalog();
        // The index is built after the gros was saved and still finds it, so building it picks up
        // existing rows. The insert, update and delete below check that the index stays current
        // afterwards.
        SearchService.EnsureIndex(db);
        db.CoinTypes.Add(new CoinType { Authority = "Doge de Venise", Denomination = "Ducat" });
        db.SaveChanges();
        var search = new SearchService(db);

        // Both terms match the gros regardless of case, with TOUR matching the Tours mint as a
        // prefix. A stray quote in "\"duc" does not break the query, and a blank query returns
        // nothing.
        Assert.Equal(gros.Id, Assert.Single(await search.SearchCoinTypesAsync("gros TOUR")).Id);
        Assert.Equal("Ducat", Assert.Single(await search.SearchCoinTypesAsync("\"duc")).Denomination);
        Assert.Empty(await search.SearchCoinTypesAsync("  "));

        var stored = db.CoinTypes.Single(t => t.Id == gros.Id);
        stored.Denomination = "Denier";
        db.SaveChanges();
        // After the update the old word no longer matches, and after the delete the new one does
        // not either.
        Assert.Empty(await search.SearchCoinTypesAsync("gros"));
        db.CoinTypes.Remove(stored);
        db.SaveChanges();
        Assert.Empty(await search.SearchCoinTypesAsync("denier"));
        // With one match, the arguments (1, 0) return it and (1, 1) return nothing, so the second
        // number skips past results.
        Assert.Single(await search.SearchCoinTypesAsync("ducat", 1, 0));
        Assert.Empty(await search.SearchCoinTypesAsync("ducat", 1, 1));
    }

    [Fact]
    public async Task Search_falls_back_to_like_without_the_index()
    {
        SeedType();
        SeedType("Roi d'Angleterre", "Gros");
        // No EnsureIndex here, so the search has no index and uses its LIKE path.
        var search = new SearchService(_data.Catalog());

        Assert.Equal(2, (await search.SearchCoinTypesAsync("ROI gros")).Count);
        // Both types contain both words; taking the second result giving Roi de France fixes the
        // fallback's order.
        Assert.Equal("Roi de France", Assert.Single(await search.SearchCoinTypesAsync("roi gros", 1, 1)).Authority);
        Assert.Empty(await search.SearchCoinTypesAsync("ducat"));
    }

    [Fact]
    public async Task Collection_coins_carry_their_type_from_the_catalogue_file()
    {
        var type = SeedType();
        var (service, _) = Collection();

        var id = await service.AddAsync(new CollectionCoin { CoinTypeId = type.Id, InventoryNumber = "MD-0009", Status = CoinStatus.Owned });
        // The second coin has no type at all.
        await service.AddAsync(new CollectionCoin { InventoryNumber = "MD-0010", Status = CoinStatus.ForSale });

        var all = await service.GetAllAsync();
        Assert.Equal(2, all.Count);
        // The type is loaded from the catalogue file and set on the coin.
        Assert.Equal("Gros tournois", all.Single(c => c.Id == id).CoinType!.Denomination);
        Assert.Equal("MD-0010", Assert.Single(await service.GetForSaleAsync()).InventoryNumber);

        var coin = (await service.GetByIdAsync(id))!;
        coin.Status = CoinStatus.ForSale;
        coin.PurchasePrice = 120m;
        await service.UpdateAsync(coin);
        // The update persists the new status and price, so two coins are now for sale.
        Assert.Equal(2, (await service.GetForSaleAsync()).Count);
        Assert.Equal(120m, (await service.GetByIdAsync(id))!.PurchasePrice);

        await service.DeleteAsync(id);
        Assert.Null(await service.GetByIdAsync(id));
    }

    /// <summary>
    /// The suggestion takes the highest trailing number and keeps that value's prefix and padding:
    /// MD-0041 gives MD-0042, and B10 beats A9 to give B11. Values without digits are ignored, and
    /// with no numbered value the result is null.
    /// </summary>
    [Theory]
    [InlineData(new[] { "MD-0041", "MD-0009", "note" }, "MD-0042")]
    [InlineData(new[] { "A9", "B10" }, "B11")]
    [InlineData(new[] { "sans numéro" }, null)]
    [InlineData(new string[0], null)]
    public async Task Inventory_number_follows_the_highest_one_used(string[] used, string? expected)
    {
        var (service, _) = Collection();
        foreach (var n in used) await service.AddAsync(new CollectionCoin { InventoryNumber = n });
        Assert.Equal(expected, await service.SuggestInventoryNumberAsync());
    }

    [Fact]
    public async Task Replacing_an_image_drops_the_old_asset_and_its_stored_file()
    {
        var (service, images) = Collection();
        var id = await service.AddAsync(new CollectionCoin());
        // Saving copies the picture into the store, records its width and height, and names it
        // images/collection/<2 hex>/<32 hex>.png.
        var first = await images.SaveCollectionImageAsync(Picture("a.png", 40, 30));
        var second = await images.SaveCollectionImageAsync(Picture("b.png", 20, 10));

        Assert.Equal((40, 30), (first.Width, first.Height));
        Assert.Matches(@"^images/collection/[0-9a-f]{2}/[0-9a-f]{32}\.png$", first.LocalPath);
        await service.ReplaceImageAsync(id, new ImageAsset { Side = ImageSide.Obverse, LocalPath = first.LocalPath });
        await service.ReplaceImageAsync(id, new ImageAsset { Side = ImageSide.Reverse, LocalPath = "outside.png" });
        // The second obverse replaces the first and deletes its stored file. The reverse, whose
        // path lies outside the store, is kept untouched, and every asset ends up user-owned.
        await service.ReplaceImageAsync(id, new ImageAsset { Side = ImageSide.Obverse, LocalPath = second.LocalPath });

        var coin = (await service.GetByIdAsync(id))!;
        Assert.Equal([second.LocalPath, "outside.png"], coin.Images.OrderBy(i => i.Side).Select(i => i.LocalPath));
        Assert.All(coin.Images, i => Assert.True(i.IsUserOwned));
        Assert.False(File.Exists(_data.PathOf(first.LocalPath)));
        Assert.True(File.Exists(_data.PathOf(second.LocalPath)));
    }

    [Fact]
    public async Task Image_storage_refuses_non_pictures_and_deletes_only_inside_its_store()
    {
        var images = new ImageStorage(_data.Dir);
        File.WriteAllText(_data.PathOf("note.txt"), "not a picture");
        // A text file is refused with InvalidDataException.
        await Assert.ThrowsAsync<InvalidDataException>(() => images.SaveCollectionImageAsync(_data.PathOf("note.txt")));

        // A missing file causes no error. A path climbing out of the store and an absolute path
        // both leave note.txt in place.
        images.DeleteIfExists("images/collection/ab/missing.png");
        images.DeleteIfExists("images/collection/../../note.txt");
        images.DeleteIfExists(_data.PathOf("note.txt"));
        Assert.True(File.Exists(_data.PathOf("note.txt")));
    }

    [Fact]
    public async Task Provenance_keeps_list_order_and_replaces_the_chain()
    {
        var (service, _) = Collection();
        var id = await service.AddAsync(new CollectionCoin());
        await service.AddAsync(new CollectionCoin());
        // The second call replaces the whole chain, keeping the given order. The other coin has no
        // provenance and is not returned.
        await service.SetProvenanceAsync(id, [new ProvenanceEvent { Description = "old" }]);
        await service.SetProvenanceAsync(id, new[] { "find", "auction", "dealer" }.Select(d => new ProvenanceEvent { Description = d }));

        var coin = Assert.Single(await service.GetWithProvenanceAsync());
        Assert.Equal(id, coin.Id);
        Assert.Equal(["find", "auction", "dealer"], coin.ProvenanceEvents.Select(p => p.Description));
    }

    [Fact]
    public async Task Wishlist_states_the_end_state()
    {
        var type = SeedType();
        var user = _data.User();
        user.Database.EnsureCreated();
        var wishlist = new WishlistService(user, _data.Catalog());

        // Each call states the end state: adding twice gives one entry, and removing twice does
        // not fail.
        await wishlist.SetWantedAsync(type.Id, true);
        await wishlist.SetWantedAsync(type.Id, true);
        Assert.Equal(type.Id, Assert.Single(await wishlist.GetWantedIdsAsync()));
        Assert.Equal("Gros tournois", Assert.Single(await wishlist.GetWantedAsync()).Denomination);
        Assert.True(await wishlist.IsWantedAsync(type.Id));

        await wishlist.SetWantedAsync(type.Id, false);
        await wishlist.SetWantedAsync(type.Id, false);
        Assert.False(await wishlist.IsWantedAsync(type.Id));
    }

    private LicenseEngine Engine() => new(new LicenseStore(_data.Dir), new LicenseTokenVerifier(), new LicenseServerClient(), new DeviceFingerprintService());

    [Fact]
    public async Task Activation_through_the_stand_ins_is_refused_and_stays_locked()
    {
        var engine = Engine();
        var changed = 0;
        // Counts StateChanged events; a refused activation is expected to raise none.
        engine.StateChanged += (_, _) => changed++;

        var result = await engine.ActivateAsync("collector@example.org", "ABCD-1234");
        // A blank email is refused as well.
        var empty = await engine.ActivateAsync(" ", "ABCD-1234");

        Assert.False(result.Success);
        Assert.False(empty.Success);
        Assert.Equal(LicenseMode.Locked, engine.Mode);
        Assert.False(engine.State.IsUnlocked);
        Assert.False(File.Exists(_data.PathOf("license.dat")));
        Assert.Equal(0, changed);
    }

    [Fact]
    public async Task A_stored_token_that_does_not_verify_stays_locked_and_is_dropped_when_refused()
    {
        // A token-shaped file that does not verify.
        File.WriteAllText(_data.PathOf("license.dat"), "eyJmYWtlIjp0cnVlfQ.c2lnbmF0dXJl");
        var engine = Engine();
        // The engine reports Locked even before InitializeAsync runs.
        Assert.Equal(LicenseMode.Locked, engine.Mode);

        await engine.InitializeAsync();
        Assert.Equal(LicenseMode.Locked, engine.Mode);
        // Initialization deletes the refused token file.
        Assert.False(File.Exists(_data.PathOf("license.dat")));
        Assert.False((await engine.ValidateAsync()).Success);
        // Deactivation reports success while the engine stays locked.
        Assert.True((await engine.DeactivateDeviceAsync()).Success);
        Assert.False(engine.State.IsUnlocked);
    }
}
