/*
 * Declares the sets of the pre-split database and, in OnModelCreating, wires their relationships
 * and delete rules; the coin type and image-rights configuration it shares with other models comes
 * from MedievalCatalogModel.
 */
using MedievalDesk.Core.Entities;
using Microsoft.EntityFrameworkCore;

namespace MedievalDesk.Data;

/// <summary>
/// The single database used before the split into catalogue and user files (see
/// <see cref="DbSplitMigrator"/>); InitialCreate creates its nine tables.
/// </summary>
public class MedievalDeskDbContext : DbContext
{
    public MedievalDeskDbContext(DbContextOptions<MedievalDeskDbContext> options) : base(options) { }

    public DbSet<CoinType> CoinTypes => Set<CoinType>();
    public DbSet<ImageAsset> ImageAssets => Set<ImageAsset>();
    public DbSet<CoinReference> CoinReferences => Set<CoinReference>();
    public DbSet<ExternalIdentifier> ExternalIdentifiers => Set<ExternalIdentifier>();
    public DbSet<SourceRecord> SourceRecords => Set<SourceRecord>();
    public DbSet<CollectionCoin> CollectionCoins => Set<CollectionCoin>();
    public DbSet<ProvenanceEvent> ProvenanceEvents => Set<ProvenanceEvent>();
    public DbSet<ValuationEntry> ValuationEntries => Set<ValuationEntry>();
    public DbSet<Tray> Trays => Set<Tray>();

    protected override void OnModelCreating(ModelBuilder b)
    {
        base.OnModelCreating(b);

        b.Entity<CoinType>(e =>
        {
            e.HasKey(x => x.Id);
            MedievalCatalogModel.ConfigureCoinType(e);
            // Variants arrived with the catalogue file, after the split.
            e.Ignore(x => x.Variants);
        });

        b.Entity<ImageAsset>(e =>
        {
            e.HasKey(x => x.Id);
            MedievalCatalogModel.ConfigureImageRights(e);
            // An image hangs from either a type or a coin through two nullable keys, and deleting
            // either parent deletes its images.
            e.HasOne(x => x.CoinType).WithMany(t => t.Images)
                .HasForeignKey(x => x.CoinTypeId).OnDelete(DeleteBehavior.Cascade);
            e.HasOne(x => x.CollectionCoin).WithMany(c => c.Images)
                .HasForeignKey(x => x.CollectionCoinId).OnDelete(DeleteBehavior.Cascade);
        });

        // References and external identifiers are deleted together with their coin type.
        b.Entity<CoinReference>(e => e.HasOne(x => x.CoinType).WithMany(t => t.References)
            .HasForeignKey(x => x.CoinTypeId).OnDelete(DeleteBehavior.Cascade));
        b.Entity<ExternalIdentifier>(e => e.HasOne(x => x.CoinType).WithMany(t => t.ExternalIdentifiers)
            .HasForeignKey(x => x.CoinTypeId).OnDelete(DeleteBehavior.Cascade));

        // Deleting a coin type keeps the owned coins and sets their CoinTypeId to null instead of
        // deleting them.
        b.Entity<CollectionCoin>(e => e.HasOne(x => x.CoinType).WithMany(t => t.Coins)
            .HasForeignKey(x => x.CoinTypeId).OnDelete(DeleteBehavior.SetNull));
        // Provenance events have no navigation back to their coin, hence the HasOne without
        // arguments; they are deleted with the coin.
        b.Entity<ProvenanceEvent>(e => e.HasOne<CollectionCoin>().WithMany(c => c.ProvenanceEvents)
            .HasForeignKey(x => x.CollectionCoinId).OnDelete(DeleteBehavior.Cascade));
        // Valuations have no navigation on either side, so WithMany takes no argument; they too
        // are deleted with the coin.
        b.Entity<ValuationEntry>(e => e.HasOne<CollectionCoin>().WithMany()
            .HasForeignKey(x => x.CollectionCoinId).OnDelete(DeleteBehavior.Cascade));
    }
}
