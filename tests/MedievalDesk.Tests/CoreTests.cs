/*
 * Checks the French and English display terms in CatalogTerms and the period classification in
 * MedievalPeriods. The language comes from the static CoinType.IsEnglishProvider, which each test
 * sets through English and Dispose resets to null after the test. Because this is shared static
 * state, parallel test runs would interfere; the assembly attribute in TestData turns them off.
 */
using MedievalDesk.Core;
using MedievalDesk.Core.Entities;

namespace MedievalDesk.Tests;

public class CoreTests : IDisposable
{
    private static void English(bool on) => CoinType.IsEnglishProvider = () => on;

    public void Dispose() => CoinType.IsEnglishProvider = null;

    [Fact]
    public void French_mode_returns_the_stored_values()
    {
        English(false);
        Assert.Equal("Argent", CatalogTerms.Material("Argent"));
        Assert.Equal("Duc de Bourgogne", CatalogTerms.Authority("Duc de Bourgogne"));
        // Territory codes are resolved even in French mode, and the lower-case "gb" still maps to
        // its French name.
        Assert.Equal("Îles Britanniques", CatalogTerms.Territory("gb"));
        Assert.Equal("À vérifier", CatalogTerms.VerificationLabel(VerificationStatus.NeedsReview));
        Assert.Equal("Croix", new CoinType { ObverseDescription = "Croix", ObverseDescriptionEn = "Cross" }.ObverseDescriptionLocalized);
    }

    [Fact]
    public void English_mode_translates_tables_titles_and_houses()
    {
        English(true);
        // Lookups trim and ignore case, so " argent " becomes Silver.
        Assert.Equal("Silver", CatalogTerms.Material(" argent "));
        Assert.Equal("Philip II Augustus", CatalogTerms.Ruler("Philippe II Auguste"));
        Assert.Equal("Duke of Burgundy", CatalogTerms.Authority("Duc de Bourgogne"));
        // Comte and Comté translate differently: Count versus County.
        Assert.Equal("Count of Blois", CatalogTerms.Authority("Comte de Blois"));
        Assert.Equal("County of La Marche", CatalogTerms.Authority("Comté de la Marche"));
        Assert.Equal("King of England", CatalogTerms.Authority("Roi d'Angleterre"));
        Assert.Equal("Lordship of Savoy", CatalogTerms.Authority("Seigneurie de Savoie"));
        Assert.Equal("Papal States", CatalogTerms.Authority("États pontificaux"));
        Assert.Equal("House of Savoy", CatalogTerms.Dynasty("Maison de Savoie"));
        Assert.Equal("Capetians", CatalogTerms.Dynasty("Capétiens"));
        Assert.Equal("Withdrawn", CatalogTerms.VerificationLabel(VerificationStatus.Deprecated));
        // An unknown territory code is returned as given.
        Assert.Equal("XX", CatalogTerms.Territory("XX"));
        Assert.Equal("Cross", new CoinType { ObverseDescription = "Croix", ObverseDescriptionEn = "Cross" }.ObverseDescriptionLocalized);
        // The localized property falls back to the French text when the English field is null.
        Assert.Equal("Croix", new CoinType { ObverseDescription = "Croix" }.ObverseDescriptionLocalized);
    }

    [Fact]
    public void Untranslatable_terms_stay_as_written()
    {
        English(true);
        // A title without a place phrase, and an accent that tells Comté from Comte, stay French.
        Assert.Equal("Duc Robert", CatalogTerms.Authority("Duc Robert"));
        // AuthorityEnglish gives null rather than the input when it finds no translation; the
        // capital D in "De" is enough to miss.
        Assert.Null(CatalogTerms.AuthorityEnglish("Roi De France"));
        Assert.Equal("Denier", CatalogTerms.Denomination("Denier"));
        Assert.Equal("", CatalogTerms.Material(""));
        // "Maison" with no house name after it is not translated.
        Assert.Equal("Maison", CatalogTerms.Dynasty("Maison"));
    }

    [Fact]
    public void FromDisplay_maps_a_label_back_to_its_stored_value()
    {
        English(true);
        var stored = new[] { "Or", "Argent" };
        // The label is matched against each stored value's display form regardless of case. With
        // no match, the label itself comes back, as Platinum does here.
        Assert.Equal("Argent", CatalogTerms.FromDisplay("SILVER", stored, CatalogTerms.Material));
        Assert.Equal("Platinum", CatalogTerms.FromDisplay("Platinum", stored, CatalogTerms.Material));
    }

    /// <summary>
    /// Classification uses the start year when there is one: 987 opens High and 1328 opens Late,
    /// and a range starting in 1327 stays High even though it ends in 1400. Without a start year
    /// the end year decides; with neither, the period is Unknown.
    /// </summary>
    [Theory]
    [InlineData(986, null, MedievalPeriod.Early)]
    [InlineData(987, null, MedievalPeriod.High)]
    [InlineData(1327, 1400, MedievalPeriod.High)]
    [InlineData(1328, null, MedievalPeriod.Late)]
    [InlineData(null, 1400, MedievalPeriod.Late)]
    [InlineData(null, null, MedievalPeriod.Unknown)]
    public void MedievalPeriods_classify_by_start_year_with_boundaries_in_the_later_period(int? from, int? to, MedievalPeriod expected)
        => Assert.Equal(expected, MedievalPeriods.Classify(from, to));
}
