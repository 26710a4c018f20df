using MedievalDesk.Core.Entities;
using Microsoft.EntityFrameworkCore;

namespace MedievalDesk.Data;

/// <summary>
/// The user's own data: collection coins with their pictures and provenance, and the wishlist.
/// Coin types live in the catalogue file and are not mapped here. Open it with
/// <c>Foreign Keys=False</c>: a file made by the split keeps references to the CoinTypes table
/// that went to the catalogue file.
/// </summary>
public class UserDbContext : DbContext
{
    public UserDbContext(DbContextOptions<UserDbContext> options) : base(options) { }

    public DbSet<CollectionCoin> CollectionCoins => Set<CollectionCoin>();
    public DbSet<ImageAsset> ImageAssets => Set<ImageAsset>();
    public DbSet<ProvenanceEvent> ProvenanceEvents => Set<ProvenanceEvent>();
    public DbSet<WishlistEntry> Wishlist => Set<WishlistEntry>();

    protected override void OnModelCreating(ModelBuilder b)
    {
        base.OnModelCreating(b);
        b.Ignore<CoinType>();

        b.Entity<CollectionCoin>(e => e.HasKey(x => x.Id));

        b.Entity<ImageAsset>(e =>
        {
            e.HasKey(x => x.Id);
            MedievalCatalogModel.ConfigureImageRights(e);
            e.HasOne(x => x.CollectionCoin).WithMany(c => c.Images)
                .HasForeignKey(x => x.CollectionCoinId).OnDelete(DeleteBehavior.Cascade);
        });

        b.Entity<ProvenanceEvent>(e => e.HasOne<CollectionCoin>().WithMany(c => c.ProvenanceEvents)
            .HasForeignKey(x => x.CollectionCoinId).OnDelete(DeleteBehavior.Cascade));

        // The table DbSplitMigrator creates: one row per wanted type.
        b.Entity<WishlistEntry>(e =>
        {
            e.ToTable("Wishlist");
            e.HasIndex(x => x.CoinTypeId).IsUnique();
        });
    }
}
