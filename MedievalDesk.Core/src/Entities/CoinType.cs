/*
 * Holds one catalogue coin type: descriptive, physical, dating and reference fields, child lists
 * of images, references, identifiers, variants and owned coins, and read-only properties for
 * display. The name-like display properties pass the stored value, or an empty string when it is
 * null, through CatalogTerms. The two side descriptions choose between the French and the English
 * column through Localized, which reads CatalogTerms.English.
 */
namespace MedievalDesk.Core.Entities;

/// <summary>
/// A catalogue coin type, stored with its French master values; the Localized getters show them
/// in the UI language.
/// </summary>
public class CoinType
{
    /// <summary>
    /// Tells whether labels are shown in English; null keeps them in French.
    /// </summary>
    public static Func<bool>? IsEnglishProvider { get; set; }

    /// <summary>
    /// A new instance gets a fresh Guid; a row loaded from storage sets its own id over it.
    /// </summary>
    public Guid Id { get; set; } = Guid.NewGuid();
    public string? CatalogCode { get; set; }
    public string? ExternalId { get; set; }
    public CoinCulture Culture { get; set; }
    public string? ModernTerritoryCode { get; set; }
    public string? HistoricalEntity { get; set; }
    public AuthorityType AuthorityType { get; set; }
    public string? Authority { get; set; }
    public string? Ruler { get; set; }
    public string? Dynasty { get; set; }
    public string? Tribe { get; set; }
    public string? Denomination { get; set; }
    public string? Material { get; set; }
    public string? Mint { get; set; }
    public string? Region { get; set; }
    public string? TypeFormat { get; set; }
    public decimal? WeightGrams { get; set; }
    public decimal? WeightMinGrams { get; set; }
    public decimal? WeightMaxGrams { get; set; }
    public decimal? DiameterMm { get; set; }
    public decimal? DiameterMinMm { get; set; }
    public decimal? DiameterMaxMm { get; set; }
    public int? AxisHours { get; set; }
    public int? DateFrom { get; set; }
    public int? DateTo { get; set; }
    public int? StartYear { get; set; }
    public int? EndYear { get; set; }
    public string? ObverseLegend { get; set; }
    public string? ObverseDescription { get; set; }
    public string? ObverseDescriptionEn { get; set; }
    public string? ReverseLegend { get; set; }
    public string? ReverseDescription { get; set; }
    public string? ReverseDescriptionEn { get; set; }
    public string? FrenchDisplayDescription { get; set; }
    public string? ReferencePrimary { get; set; }
    public string? RicReference { get; set; }
    public string? CrawfordReference { get; set; }
    public string? SourceUrl { get; set; }
    public string? Notes { get; set; }
    public decimal? TargetPrice { get; set; }
    public VerificationStatus VerificationStatus { get; set; }
    public bool IsDeprecated { get; set; }
    public Guid? ReplacedById { get; set; }

    /// <summary>
    /// The lists start empty, so code that adds children to a new instance or reads their counts
    /// needs no null check.
    /// </summary>
    public List<ImageAsset> Images { get; set; } = new();
    public List<CoinReference> References { get; set; } = new();
    public List<ExternalIdentifier> ExternalIdentifiers { get; set; } = new();
    public List<CatalogCoinVariant> Variants { get; set; } = new();
    public List<CollectionCoin> Coins { get; set; } = new();

    /// <summary>
    /// Null becomes an empty string, so CatalogTerms always receives a string.
    /// </summary>
    public string AuthorityLocalized => CatalogTerms.Authority(Authority ?? "");
    public string RulerLocalized => CatalogTerms.Ruler(Ruler ?? "");
    public string DenominationLocalized => CatalogTerms.Denomination(Denomination ?? "");
    public string MaterialLocalized => CatalogTerms.Material(Material ?? "");
    /// <summary>
    /// HistoricalEntity goes through the same authority terms as Authority.
    /// </summary>
    public string HistoricalEntityLocalized => CatalogTerms.Authority(HistoricalEntity ?? "");

    /// <summary>
    /// The English description when English is shown and one exists, else the French one.
    /// </summary>
    public string ObverseDescriptionLocalized => Localized(ObverseDescription, ObverseDescriptionEn);
    public string ReverseDescriptionLocalized => Localized(ReverseDescription, ReverseDescriptionEn);

    /// <summary>
    /// Example: with English shown and ObverseDescriptionEn blank or whitespace, the French text is
    /// returned; when both are null the result is an empty string.
    /// </summary>
    private static string Localized(string? french, string? english)
        => CatalogTerms.English && !string.IsNullOrWhiteSpace(english) ? english : french ?? "";
}
