/*
 * Feeds CSV text to MedievalCatalogCsvImporter and checks the returned types, variants and report,
 * then the NumismaticNormalizer mappings. Header names seventeen columns, and every test row
 * follows that order, so adding a column shifts every row. Bad rows show up in the report rather
 * than as exceptions, and a variant row may come before its parent.
 */
using MedievalDesk.Core;
using MedievalDesk.Import.Medieval;
using MedievalDesk.Import.Nomisma;

namespace MedievalDesk.Tests;

public class ImportTests
{
    private const string Header = "catalog_code,record_level,parent_code,modern_territory,historical_entity,authority_type,authority,ruler,denomination,material,start_year,end_year,mint,reference_name,reference_number,source_url,verification_status\n";

    [Fact]
    public void Types_and_variants_are_imported_with_the_variant_attached_to_its_parent()
    {
        // The variant comes first and names its parent as lower-case "gt", yet it is attached to
        // GT. Territory "fr" is upper-cased, and reference name and number are joined with a
        // space: "Duplessy 190".
        var result = MedievalCatalogCsvImporter.Import(Header +
            "GT-V,Variant,gt,,,,,,,,1266,1270,Paris,,,,\n" +
            "GT,Type,,fr,Royaume de France,Royal,Roi de France,Louis IX,Gros tournois,Argent,1266,1270,Tours,Duplessy,190,,Verified\n");

        var type = Assert.Single(result.Types);
        Assert.Equal(("FR", AuthorityType.Royal, VerificationStatus.Verified, "Duplessy 190"),
            (type.ModernTerritoryCode, type.AuthorityType, type.VerificationStatus, type.ReferencePrimary));
        Assert.Equal((1266, 1270), (type.DateFrom!.Value, type.DateTo!.Value));
        var variant = Assert.Single(type.Variants);
        // The same variant object sits both in its type's Variants and in the flat list.
        Assert.Same(variant, Assert.Single(result.Variants));
        Assert.Equal((type.Id, "Paris"), (variant.CoinTypeId, variant.MintName));
        Assert.Equal((2, 1, 1, 0), (result.Report.RowsRead, result.Report.TypesAccepted, result.Report.VariantsAccepted, result.Report.RowsRejected));
    }

    [Fact]
    public void Blocking_rows_are_rejected_and_reported()
    {
        var result = MedievalCatalogCsvImporter.Import(Header +
            ",Type,,,,,Roi,,Denier,Argent,1200,1210,,Ciani,,,\n" +              // no code
            "A,Type,,,,,Roi,,Denier,Argent,1200,1210,,Ciani,,,\n" +
            "A,Type,,,,,Roi,,Denier,Argent,1200,1210,,Ciani,,,\n" +             // duplicate code
            "B,Type,,,,,,,Denier,Argent,c.1200,1210,,Ciani,,,\n" +              // authority and year missing
            "C,Type,,,,,Roi,,Denier,Argent,1250,1210,,Ciani,,,\n" +             // start after end
            "D,Type,,,,,Roi,,Denier,Argent,1200,1210,,,,,\n" +                  // no source
            "E,Variant,B,,,,,,,,1200,1210,,,,,\n");                             // parent rejected

        // Only the first A survives: the second A is a duplicate code, and every other row has a
        // blocking fault.
        Assert.Equal("A", Assert.Single(result.Types).CatalogCode);
        Assert.Empty(result.Variants);
        Assert.Equal(6, result.Report.RowsRejected);
        Assert.True(result.Report.HasBlockingErrors);
        // Errors come in row order, with the blank code reported as "". Index 2 is row B, whose
        // single reason names both the missing authority and the unreadable year. Row E is
        // rejected only because its parent B was.
        Assert.Equal(["", "A", "B", "C", "D", "E"], result.Report.BlockingErrors.Select(e => e.Id));
        Assert.Contains("autorité", result.Report.BlockingErrors[2].Reason);
        Assert.Contains("période", result.Report.BlockingErrors[2].Reason);
    }

    [Fact]
    public void Unknown_values_and_probable_duplicates_are_reported_but_imported()
    {
        // A carries the unknown authority type Baronial, read as Uncertain, and the unknown status
        // Final, read as NeedsReview; these two are the unknown taxonomies. Its reference name
        // Unlisted is unrecognized. B differs from A only in case, trailing space and end year,
        // and has a source URL instead of a reference, so it is imported but flagged as a probable
        // duplicate.
        var result = MedievalCatalogCsvImporter.Import(Header +
            "A,Type,,,,Baronial,Roi,Louis,Denier,Argent,1200,1210,,Unlisted,,,Final\n" +
            "B,Type,,,,,ROI ,louis,denier,argent,1200,1220,,,,http://example.org,\n");

        Assert.Equal(2, result.Types.Count);
        Assert.Equal((AuthorityType.Uncertain, VerificationStatus.NeedsReview), (result.Types[0].AuthorityType, result.Types[0].VerificationStatus));
        Assert.Equal(2, result.Report.UnknownTaxonomies.Count);
        Assert.Equal("A", Assert.Single(result.Report.UnrecognizedReferences).Id);
        Assert.Equal("B", Assert.Single(result.Report.ProbableDuplicates).Id);
        // The summary uses French labels padded to a fixed column.
        var summary = result.Report.ToSummary();
        Assert.Contains("Types acceptés           2", summary);
        Assert.Contains("Doublons probables       1", summary);
    }

    [Fact]
    public void Quoted_fields_keep_commas_quotes_and_newlines()
    {
        // CRLF line ends and a quoted mint holding a comma, doubled quotes and a newline. The
        // trailing blank line does not count as a row, so RowsRead is 1.
        var result = MedievalCatalogCsvImporter.Import(Header.Replace("\n", "\r\n") +
            "A,Type,,,,,Roi,,Denier,Argent,1200,1210,\"Tours, \"\"X\"\"\nbis\",Ciani,,,\r\n\r\n");
        Assert.Equal("Tours, \"X\"\nbis", Assert.Single(result.Types).Mint);
        Assert.Equal(1, result.Report.RowsRead);
        // A header with no data rows yields no types.
        Assert.Empty(MedievalCatalogCsvImporter.Import("catalog_code\n").Types);
    }

    [Fact]
    public void NumismaticNormalizer_maps_codes_and_words_and_keeps_unknown_terms()
    {
        // Codes and English words map to the stored French terms regardless of case and
        // surrounding spaces; "or" maps to Orichalque, not to gold.
        Assert.Equal(["Argent", "Argent", "Orichalque", "Électrum"], new[] { " AR ", "silver", "or", "EL" }.Select(NumismaticNormalizer.Material));
        // "quarter  stater" with two spaces does not match and comes back unchanged, as do terms
        // already in stored form.
        Assert.Equal(["Denier", "Quart de statère", "quarter  stater", "Gros"], new[] { "Denarius", "quarter stater", "quarter  stater", "Gros" }.Select(NumismaticNormalizer.Denomination));
        // Whitespace-only input is returned as it is, not trimmed.
        Assert.Equal("  ", NumismaticNormalizer.Material("  "));
    }
}
