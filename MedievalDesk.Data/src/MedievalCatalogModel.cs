/*
 * Static helpers that add EF Core rules for the catalog entities. CatalogDbContext calls
 * ConfigureCoinType and ConfigureImageRights inside its own entity builders and ConfigureCatalog
 * once on the whole model. Together they set column lengths, decimal precisions and indexes, and
 * tie variants to their coin type.
 */
using MedievalDesk.Core.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace MedievalDesk.Data;

/// <summary>
/// Shared EF fluent configuration for the catalog-model entities
/// (<c>CoinType</c>, <c>CatalogCoinVariant</c>, <c>ImageAsset</c> and
/// <c>CatalogVersion</c>), so it is not duplicated between contexts.
/// </summary>
public static class MedievalCatalogModel
{
    public static void ConfigureCoinType(EntityTypeBuilder<CoinType> e)
    {
        e.Property(x => x.CatalogCode).HasMaxLength(120);
        e.Property(x => x.HistoricalEntity).HasMaxLength(200);
        e.Property(x => x.Dynasty).HasMaxLength(160);
        // A two-character cap; longer values do not fit the column.
        e.Property(x => x.ModernTerritoryCode).HasMaxLength(2);
        // Precision 10 with scale 3 keeps seven integer digits and three decimals, e.g. 3.125
        // grams.
        e.Property(x => x.WeightMinGrams).HasPrecision(10, 3);
        e.Property(x => x.WeightMaxGrams).HasPrecision(10, 3);
        e.Property(x => x.DiameterMinMm).HasPrecision(10, 2);
        e.Property(x => x.DiameterMaxMm).HasPrecision(10, 2);

        // Unique, so saving a second type with an existing CatalogCode fails at SaveChanges.
        e.HasIndex(x => x.CatalogCode).IsUnique();
        e.HasIndex(x => x.HistoricalEntity);
        e.HasIndex(x => x.Dynasty);
        e.HasIndex(x => x.AuthorityType);
        e.HasIndex(x => x.ModernTerritoryCode);
        // StartYear leads this composite index, so filters on StartYear alone or on both years can
        // use it, while EndYear alone cannot.
        e.HasIndex(x => new { x.StartYear, x.EndYear });
        e.HasIndex(x => x.VerificationStatus);
        e.HasIndex(x => x.IsDeprecated);
        e.HasIndex(x => x.ReplacedById);
    }

    /// <summary>
    /// Configures the catalog-only entities: coin variants and catalog versions.
    /// </summary>
    public static void ConfigureCatalog(ModelBuilder b)
    {
        b.Entity<CatalogCoinVariant>(e =>
        {
            e.HasKey(x => x.Id);
            e.Property(x => x.VariantCode).HasMaxLength(140);
            e.Property(x => x.MintName).HasMaxLength(120);
            e.Property(x => x.WeightGrams).HasPrecision(10, 3);

            // Each VariantCode may appear only once across all variants.
            e.HasIndex(x => x.VariantCode).IsUnique();
            e.HasIndex(x => x.MintName);
            e.HasIndex(x => x.VerificationStatus);

            e.HasOne(x => x.CoinType)
                .WithMany(t => t.Variants)
                .HasForeignKey(x => x.CoinTypeId)
                .OnDelete(DeleteBehavior.Cascade);
        });

        b.Entity<CatalogVersion>(e =>
        {
            e.HasKey(x => x.Id);
            e.Property(x => x.Product).HasMaxLength(40);
            e.Property(x => x.Version).HasMaxLength(40);
            e.Property(x => x.Languages).HasMaxLength(40);
            // One Version string may repeat under different Products but not twice for the same
            // Product.
            e.HasIndex(x => new { x.Product, x.Version }).IsUnique();
        });
    }

    /// <summary>
    /// Rights/provenance columns on <see cref="ImageAsset"/>.
    /// </summary>
    public static void ConfigureImageRights(EntityTypeBuilder<ImageAsset> e)
    {
        e.Property(x => x.RightsStatus).HasMaxLength(80);
        e.Property(x => x.LicenseName).HasMaxLength(120);
        e.Property(x => x.PerceptualHash).HasMaxLength(80);
        // Both hash indexes are non-unique, so duplicate images can be stored and found by hash.
        e.HasIndex(x => x.Sha256);
        e.HasIndex(x => x.PerceptualHash);
    }
}
