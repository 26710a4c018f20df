/*
 * Builds the EF Core model for the catalog database. It holds coin types with their images,
 * catalogue references, external identifiers and source records, plus variants and catalog
 * versions configured through the shared MedievalCatalogModel helpers. OnModelCreating sets
 * lengths, precisions and indexes per entity and links images, references and identifiers to their
 * coin type with cascade delete. Collection-side navigations are ignored, so the catalog model
 * carries no collection coin relationships.
 */
using MedievalDesk.Core.Entities;
using Microsoft.EntityFrameworkCore;

namespace MedievalDesk.Data;

/// <summary>
/// Neměnný katalog typů. Lze stáhnout novou verzi a vyměnit soubor
/// beze ztráty poznámek v kolekci.
/// </summary>
public class CatalogDbContext : DbContext
{
    public CatalogDbContext(DbContextOptions<CatalogDbContext> options) : base(options) { }

    public DbSet<CoinType>      CoinTypes      => Set<CoinType>();
    public DbSet<ImageAsset>    ImageAssets    => Set<ImageAsset>();
    public DbSet<CoinReference> CoinReferences => Set<CoinReference>();
    public DbSet<ExternalIdentifier> ExternalIdentifiers => Set<ExternalIdentifier>();
    public DbSet<SourceRecord>  SourceRecords  => Set<SourceRecord>();
    public DbSet<CatalogCoinVariant> CatalogCoinVariants => Set<CatalogCoinVariant>();
    public DbSet<CatalogVersion> CatalogVersions => Set<CatalogVersion>();

    protected override void OnModelCreating(ModelBuilder b)
    {
        base.OnModelCreating(b);

        b.Entity<CoinType>(e =>
        {
            e.HasKey(x => x.Id);
            e.Property(x => x.Authority).HasMaxLength(200);
            e.Property(x => x.Ruler).HasMaxLength(200);
            e.Property(x => x.Tribe).HasMaxLength(200);
            e.Property(x => x.Denomination).HasMaxLength(120);
            e.Property(x => x.Material).HasMaxLength(80);
            e.Property(x => x.Mint).HasMaxLength(120);
            // Precision 18 with scale 2 allows 16 integer digits and two decimals, so 1234.56 is
            // stored exactly while a third decimal would be rounded.
            e.Property(x => x.TargetPrice).HasPrecision(18, 2);
            e.Property(x => x.WeightGrams).HasPrecision(10, 3);
            e.Property(x => x.DiameterMm).HasPrecision(10, 2);
            // Adds the remaining CoinType rules, including a unique CatalogCode index, on this
            // same builder so they combine with the settings above.
            MedievalCatalogModel.ConfigureCoinType(e);

            e.HasIndex(x => x.Culture);
            e.HasIndex(x => x.Authority);   // často filtruješ na vydavatele
            e.HasIndex(x => x.Mint);
            e.HasIndex(x => x.ExternalId);  // dohledání existujícího typu při mergi katalogu

            // Mince kolekce patří uživatelské DB, ne katalogu.
            e.Ignore(x => x.Coins);
        });

        b.Entity<ImageAsset>(e =>
        {
            e.HasKey(x => x.Id);
            e.Property(x => x.LocalPath).HasMaxLength(500);
            e.HasIndex(x => x.CoinTypeId);
            MedievalCatalogModel.ConfigureImageRights(e);

            // Images here relate only through CoinTypeId, so the model holds no relationship to a
            // collection coin.
            e.Ignore(x => x.CollectionCoin);

            // Deleting a CoinType also deletes its images; references, identifiers and variants
            // are configured the same way.
            e.HasOne(x => x.CoinType)
                .WithMany(t => t.Images)
                .HasForeignKey(x => x.CoinTypeId)
                .OnDelete(DeleteBehavior.Cascade);
        });

        b.Entity<CoinReference>(e =>
        {
            e.HasKey(x => x.Id);
            e.Property(x => x.Catalogue).HasMaxLength(60);
            e.Property(x => x.Reference).HasMaxLength(120);
            // Non-unique, so the same catalogue and reference pair may belong to several types;
            // Catalogue leads, so filtering by catalogue alone also uses it.
            e.HasIndex(x => new { x.Catalogue, x.Reference });

            e.HasOne(x => x.CoinType)
                .WithMany(t => t.References)
                .HasForeignKey(x => x.CoinTypeId)
                .OnDelete(DeleteBehavior.Cascade);
        });

        b.Entity<ExternalIdentifier>(e =>
        {
            e.HasKey(x => x.Id);
            e.Property(x => x.Scheme).HasMaxLength(60);
            e.Property(x => x.Value).HasMaxLength(200);
            e.HasIndex(x => new { x.Scheme, x.Value });
            e.HasOne(x => x.CoinType)
                .WithMany(t => t.ExternalIdentifiers)
                .HasForeignKey(x => x.CoinTypeId)
                .OnDelete(DeleteBehavior.Cascade);
        });

        b.Entity<SourceRecord>(e =>
        {
            e.HasKey(x => x.Id);
            e.Property(x => x.Provider).HasMaxLength(60);
            // Non-unique lookup of a source by provider and its external id; Provider leads the
            // key.
            e.HasIndex(x => new { x.Provider, x.ExternalId });
        });

        // Runs last and on the whole model, because variants and catalog versions need their own
        // entity builders.
        MedievalCatalogModel.ConfigureCatalog(b);
    }
}
