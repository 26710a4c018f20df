/*
 * Exercises the catalogue service and the ticker insights service against real SQLite files in a
 * temporary folder. Each test seeds coin types through Seed, which saves them with one context,
 * clears that context's change tracker and hands the same context to a new CatalogueService.
 * Queries therefore read rows back from the database rather than from the seeded instances. The
 * tests cover filtered counts and paging, distinct value lists, related-type groups, updates,
 * image replacement, deletion, and insight figures that join the catalogue file with a separate
 * user file.
 */
using MedievalDesk.Core;
using MedievalDesk.Core.Catalogue;
using MedievalDesk.Core.Dashboard;
using MedievalDesk.Core.Entities;
using MedievalDesk.Services.Catalogue;
using MedievalDesk.Services.Dashboard;
using Microsoft.EntityFrameworkCore;

namespace MedievalDesk.Tests;

public class CatalogueServiceTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so every test gets its own TestData folder
    /// and database files, which Dispose deletes.
    /// </summary>
    private readonly TestData _data = new();

    public void Dispose() => _data.Dispose();

    /// <summary>
    /// DateTo is always from + 10, so Type(..., 1266) spans 1266–1276; a null from leaves both ends
    /// null, because lifted int addition yields null.
    /// </summary>
    private static CoinType Type(string authority, string denomination, int? from, string material = "Argent", string? entity = null)
        => new() { Authority = authority, Denomination = denomination, DateFrom = from, DateTo = from + 10, Material = material, HistoricalEntity = entity };

    private CatalogueService Seed(params CoinType[] types)
    {
        var db = _data.Catalog();
        // EnsureCreated builds the schema from the model, not from migrations.
        db.Database.EnsureCreated();
        db.CoinTypes.AddRange(types);
        db.SaveChanges();
        // Without this, later reads could be served from the tracked seed objects. The seed
        // objects keep the Ids given while saving, and the tests use those Ids afterwards.
        db.ChangeTracker.Clear();
        return new CatalogueService(db);
    }

    [Fact]
    public async Task Count_and_page_apply_the_same_filter_in_a_fixed_order()
    {
        var service = Seed(Type("Roi de France", "Gros", 1266), Type("Roi de France", "Denier", 1200),
            Type("Roi de France", "Écu", 1340, "Or"), Type("Empereur", "Denier", 820), Type("Doge", "Ducat", 1284, "Or"));

        // The expected second page (index 1, size 2) fixes the service's sort order; a change to
        // the ordering breaks the page assertion.
        Assert.Equal(5, await service.CountAsync());
        var page = await service.GetPageAsync(1, 2);
        Assert.Equal(["Empereur", "Roi de France"], page.Select(t => t.Authority));
        Assert.Equal(2, await service.CountAsync(new CatalogueFilter(Material: "Or")));
        // Period High with Roi de France keeps Denier 1200 and Gros 1266 and drops the Écu of
        // 1340; Period Early counts only the type from 820.
        Assert.Equal(["Denier", "Gros"], (await service.GetPageAsync(0, 10, new CatalogueFilter(Authority: "Roi de France", Period: "High"))).Select(t => t.Denomination));
        Assert.Equal(1, await service.CountAsync(new CatalogueFilter(Period: "Early")));
        // 1200–1210, 1266–1276 and 1284–1294 overlap the 13th century; 1340 and 820 do not.
        Assert.Equal(3, await service.CountAsync(new CatalogueFilter(CenturyFromYear: 1200, CenturyToYear: 1299)));
        // A lower century bound with no upper bound is expected to filter nothing: all five types
        // count, including the one from 820.
        Assert.Equal(5, await service.CountAsync(new CatalogueFilter(CenturyFromYear: 1200)));
    }

    [Fact]
    public async Task Value_lists_are_distinct_sorted_and_skip_blanks()
    {
        // The blank row must not add "" to any list. The fourth type has no denomination or
        // material, so it contributes its Tribe to the authorities and its Ruler to the
        // suggestions.
        var service = Seed(Type("Roi", "Gros", 1266), Type("Roi", "Denier", 1200, "Or"), Type("", "Denier", 1200, ""),
            new CoinType { Tribe = "Aedui", Authority = "Roi", Ruler = "Louis IX" });

        Assert.Equal(["Argent", "Or"], await service.GetMaterialsAsync());
        Assert.Equal(["Denier", "Gros"], await service.GetDenominationsAsync());
        Assert.Equal(["Aedui", "Roi"], await service.GetAuthoritiesAsync());
        Assert.Equal(["Denier", "Gros", "Louis IX", "Roi"], await service.GetSearchSuggestionsAsync());
    }

    [Fact]
    public async Task Related_types_share_the_group_have_images_and_leave_out_the_given_type()
    {
        // Local builder for Gaulish types that name Aedui either as tribe or as authority, with an
        // optional picture.
        CoinType Gaulish(string? tribe, string? authority, bool image)
        {
            var t = new CoinType { Culture = CoinCulture.Gaulish, Tribe = tribe, Authority = authority };
            if (image) t.Images.Add(new ImageAsset { LocalPath = "x.jpg" });
            return t;
        }
        var self = Gaulish("Aedui", null, true);
        var service = Seed(self, Gaulish("Aedui", null, true), Gaulish(null, "Aedui", true), Gaulish("Aedui", null, false),
            Gaulish("Remi", null, true), new CoinType { Authority = "Roi", Images = { new ImageAsset { LocalPath = "y.jpg" } } });

        // Besides self, two Gaulish types carry Aedui (one as tribe, one as authority) and have a
        // picture, giving 2; the imageless Aedui type and the Remi type are left out.
        Assert.Equal(2, (await service.GetRelatedTypesAsync(self.Id, CoinCulture.Gaulish, "Aedui", "Aedui")).Count);
        // Unlike the related list, the count includes self and the type without a picture, giving
        // 4.
        Assert.Equal(4, await service.CountGroupAsync(CoinCulture.Gaulish, "", "Aedui"));
        // For CoinCulture.Unknown the match is on the authority, so "Roi" finds its single type; a
        // whitespace authority matches nothing.
        Assert.Equal(1, await service.CountGroupAsync(CoinCulture.Unknown, "Roi", "Aedui"));
        Assert.Empty(await service.GetRelatedTypesAsync(self.Id, CoinCulture.Unknown, "", ""));
        Assert.Equal(0, await service.CountGroupAsync(CoinCulture.Unknown, " ", ""));
    }

    [Fact]
    public async Task Update_set_image_and_delete_write_the_catalogue()
    {
        var type = Type("Roi de France", "Gros", 1266);
        type.Tribe = "kept";
        type.Images.Add(new ImageAsset { Side = ImageSide.Obverse, LocalPath = "old.jpg" });
        type.Images.Add(new ImageAsset { Side = ImageSide.Reverse, LocalPath = "rev.jpg" });
        var service = Seed(type);

        // The update carries Tribe "lost" and no Material. The stored type keeps Tribe "kept" but
        // its Material becomes null, so the update overwrites Material and leaves Tribe alone.
        await service.UpdateTypeAsync(new CoinType { Id = type.Id, Authority = "Roi", Denomination = "Gros tournois", WeightGrams = 4.22m, Tribe = "lost" });
        // Only the obverse is replaced; the reverse picture stays, and the new asset is marked
        // user-owned.
        await service.SetTypeImageAsync(type.Id, ImageSide.Obverse, new ImageAsset { LocalPath = "new.jpg" });

        var stored = (await service.GetByIdAsync(type.Id))!;
        Assert.Equal(("Roi", "Gros tournois", 4.22m, "kept", null), (stored.Authority, stored.Denomination, stored.WeightGrams!.Value, stored.Tribe, stored.Material));
        Assert.Equal(["new.jpg", "rev.jpg"], stored.Images.OrderBy(i => i.Side).Select(i => i.LocalPath));
        Assert.True(stored.Images.Single(i => i.LocalPath == "new.jpg").IsUserOwned);

        await service.DeleteTypeAsync(type.Id);
        Assert.Null(await service.GetByIdAsync(type.Id));
        // A fresh context confirms that deleting the type also removed both of its image rows.
        using var db = _data.Catalog();
        Assert.Empty(db.ImageAssets);
    }

    [Fact]
    public async Task Ticker_insights_count_owned_types_once_and_name_the_largest_entity()
    {
        var gros = Type("Roi de France", "Gros", 1266, entity: "Royaume de France");
        var denier = Type("Roi de France", "Denier", 1200, entity: "Royaume de France");
        var louis = Type("Empereur", "Denier", 820);
        Seed(gros, denier, louis);
        using var user = _data.User();
        user.Database.EnsureCreated();
        // Two coins of the gros, one pointing at a Guid no catalogue type has, and one with no
        // type. OwnedTypes counts the gros once and ignores the other two.
        user.CollectionCoins.AddRange(new CollectionCoin { CoinTypeId = gros.Id }, new CollectionCoin { CoinTypeId = gros.Id },
            new CollectionCoin { CoinTypeId = Guid.NewGuid() }, new CollectionCoin());
        user.SaveChanges();

        // The service takes a catalogue context and a user context, which sit in separate files.
        var insights = await new TickerInsightsService(_data.Catalog(), user).GetAsync();

        Assert.Equal((3, 1), (insights.CatalogueTypes, insights.OwnedTypes));
        // The 820 type has no historical entity, so only Royaume de France is listed, with 1 owned
        // type out of 2.
        Assert.Equal(new EntityProgress("Royaume de France", 1, 2), Assert.Single(insights.Entities));
        Assert.Equal(louis.Id, insights.OldestType!.Id);
        // The span runs from the earliest DateFrom, 1200, to the latest DateTo, 1266 + 10 = 1276.
        Assert.Equal(new EntityFact("Royaume de France", 2, 1200, 1276), insights.TopEntity);
        // The highlight is only required not to be the gros, the one owned type.
        Assert.NotEqual(gros.Id, insights.Highlight!.Id);
    }
}
