/*
 * Turns CSV text into in-memory catalogue entities: each row is checked, root types and their
 * variants are built, and every problem goes into a report, so one bad row never stops the batch.
 * Import splits the text with SplitRecords, maps columns by header name in ParseCsv, then runs two
 * passes. The first pass handles the non-variant rows with ImportType. The second handles the
 * variant rows with ImportVariant, which can only attach to types the first pass accepted. Both
 * passes share one set of used codes and one code-to-type index, and all outcomes go into the
 * report held by the returned result.
 */
using System.Globalization;
using MedievalDesk.Core;
using MedievalDesk.Core.Entities;

namespace MedievalDesk.Import.Medieval;

/// <summary>
/// Importeur CSV d'une famille du catalogue médiéval.
///
/// Format attendu : des lignes <c>authority_type</c>,
/// <c>catalog_code</c>, <c>record_level</c>, <c>parent_code</c>
/// (<c>Type</c> / <c>Variant</c>), etc. Le parsing est tolérant aux
/// guillemets et aux champs vides.
///
/// Produit un <see cref="CoinType"/> racine par ligne <c>Type</c> et un
/// <see cref="CatalogCoinVariant"/> par ligne <c>Variant</c>, rattachés
/// à son type racine par <c>parent_code</c>.
///
/// Ce module importe en mémoire.
/// </summary>
public static class MedievalCatalogCsvImporter
{
    /// <summary>
    /// Returns a result even for empty or header-only text: RowsRead is 0 and every list is empty.
    /// No exception is thrown for invalid rows; they show up only as report entries and
    /// RowsRejected.
    /// </summary>
    public static MedievalCatalogImportResult Import(string csvText)
    {
        var result = new MedievalCatalogImportResult();
        var report = result.Report;

        // The header record is consumed here, so RowsRead counts data rows only, minus any blank
        // lines that ParseCsv skipped.
        var rows = ParseCsv(csvText);
        report.RowsRead = rows.Count;
        if (rows.Count == 0) return result;

        // Shared by both passes, so a variant whose code matches a type code, compared
        // case-insensitively, is rejected as a duplicate.
        var seenCodes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // parent_code → le type racine importé (pour rattacher les variantes)
        var typeByCode = new Dictionary<string, CoinType>(StringComparer.OrdinalIgnoreCase);
        // détection de doublons probables : autorité|souverain|dénomination|métal|début-période
        var dupKeys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        // Types go first whatever their position in the file, so a variant may appear before its
        // parent and still find it in typeByCode.
        foreach (var row in rows.Where(r => !r.IsVariant))
        {
            ImportType(row, result, seenCodes, typeByCode, dupKeys);
        }

        foreach (var row in rows.Where(r => r.IsVariant))
        {
            ImportVariant(row, result, seenCodes, typeByCode);
        }

        return result;
    }

    /// <summary>
    /// Runs blocking checks in a fixed order and returns at the first failure, counting one
    /// rejection: code present, code unused, required fields, period order, then a source. After
    /// that only non-blocking entries are added. These are unknown taxonomy, a review warning, an
    /// unlisted reference, incomplete descriptions, a missing-image entry for every accepted type,
    /// and a probable duplicate.
    /// </summary>
    private static void ImportType(
        MedievalCatalogCsvRow row,
        MedievalCatalogImportResult result,
        HashSet<string> seenCodes,
        Dictionary<string, CoinType> typeByCode,
        Dictionary<string, string> dupKeys)
    {
        var report = result.Report;
        // Used only when the code is blank, to identify the row in the report by its record
        // number.
        var id = row.CatalogCode ?? $"ligne {row.LineNumber}";
        var code = row.CatalogCode?.Trim();

        if (string.IsNullOrWhiteSpace(code))
        {
            report.Blocking(id, "catalog_code manquant");
            report.RowsRejected++;
            return;
        }
        // The code is claimed before the other fields are checked, so if this row is rejected
        // later, a later row with the same code is still reported as a duplicate.
        if (!seenCodes.Add(code))
        {
            report.Blocking(code, "catalog_code dupliqué dans le lot (doit être unique, §8)");
            report.RowsRejected++;
            return;
        }

        // Champs obligatoires.
        var missing = new List<string>();
        if (string.IsNullOrWhiteSpace(row.Authority)) missing.Add("autorité");
        if (string.IsNullOrWhiteSpace(row.Denomination)) missing.Add("dénomination");
        if (string.IsNullOrWhiteSpace(row.Material)) missing.Add("métal");
        // A year that does not parse counts as missing, so "1180.5" or "vers 1200" rejects the
        // row.
        var startYear = ParseYear(row.StartYear);
        var endYear = ParseYear(row.EndYear);
        if (startYear is null || endYear is null) missing.Add("période (start_year/end_year)");
        if (missing.Count > 0)
        {
            report.Blocking(code, "champs obligatoires manquants : " + string.Join(", ", missing));
            report.RowsRejected++;
            return;
        }
        // Equal years are allowed; for example 1180 to 1180 passes, while 1190 to 1180 is
        // rejected.
        if (startYear > endYear)
        {
            report.Blocking(code, $"start_year ({startYear}) > end_year ({endYear})");
            report.RowsRejected++;
            return;
        }

        // Source forte requise.
        var hasReference = !string.IsNullOrWhiteSpace(row.ReferenceName);
        // Either source is enough; a reference name alone passes even without a reference number.
        if (string.IsNullOrWhiteSpace(row.SourceUrl) && !hasReference)
        {
            report.Blocking(code, "aucune source (source_url ou référence requis)");
            report.RowsRejected++;
            return;
        }

        // Taxonomie fermée — valeurs inconnues en quarantaine.
        var authorityType = ParseAuthorityType(row.AuthorityType);
        // An unknown value does not reject the row; the type is stored as Uncertain. A blank value
        // is already mapped to Uncertain and is not reported.
        if (authorityType is null)
        {
            report.UnknownTaxonomy(code, $"authority_type inconnu : « {row.AuthorityType} » → Uncertain");
        }

        // Only an unparseable non-blank status is reported here; a blank status silently becomes
        // NeedsReview.
        var verification = ParseVerification(row.VerificationStatus, out var verificationKnown);
        if (!verificationKnown)
        {
            report.UnknownTaxonomy(code, $"verification_status inconnu : « {row.VerificationStatus} » → NeedsReview");
        }
        // Covers NeedsReview whether it was given explicitly, left blank or fell back from an
        // unknown value.
        if (verification is VerificationStatus.NeedsReview)
        {
            report.Warn(code, "non publiable tant que le statut n'est pas Verified (§18.1)");
        }

        // Matching ignores case after trimming, so "scbi " matches a listed name.
        if (hasReference && !KnownReferences.Contains(row.ReferenceName!.Trim()))
        {
            report.UnrecognizedReference(code, $"catalogue de référence non listé : « {row.ReferenceName} »");
        }

        // Avers / revers — identification.
        if (string.IsNullOrWhiteSpace(row.ObverseDescriptionFr) || string.IsNullOrWhiteSpace(row.ReverseDescriptionFr))
        {
            report.Warn(code, "description FR incomplète (avers/revers)");
        }
        if (string.IsNullOrWhiteSpace(row.ObverseDescriptionEn) || string.IsNullOrWhiteSpace(row.ReverseDescriptionEn))
        {
            report.Warn(code, "description EN incomplète (avers/revers)");
        }

        // Images absentes par principe (jamais inventer) ; signalé pour
        // la passe suivante (pipeline images).
        report.MissingImage(code, "aucune image fournie par le CSV — à sourcer via le pipeline images (§11)");

        // Built from lowercased, trimmed values. For example, authority " Royaume de France", no
        // ruler, denomination "Denier", metal "AR" and start 1180 give "royaume de
        // france||denier|ar|1180". The end year, mint and references play no part in the key.
        var dupKey = string.Join(
            "|",
            (row.Authority ?? "").Trim().ToLowerInvariant(),
            (row.Ruler ?? "").Trim().ToLowerInvariant(),
            (row.Denomination ?? "").Trim().ToLowerInvariant(),
            (row.Material ?? "").Trim().ToLowerInvariant(),
            startYear);
        // A probable duplicate is still accepted. The report names the first accepted code that
        // had the same key, and that first code stays the one named for later matches.
        if (dupKeys.TryGetValue(dupKey, out var firstId))
        {
            report.Duplicate(code, $"doublon probable de {firstId} (même autorité/souverain/dénomination/métal/période)");
        }
        else
        {
            dupKeys[dupKey] = code;
        }

        // Blank optional fields become null and the rest are trimmed. The start and end years fill
        // both the year and date properties. A reference name "Ref" with number "12" gives
        // ReferencePrimary "Ref 12"; with no number it gives "Ref".
        var type = new CoinType
        {
            CatalogCode = code,
            ModernTerritoryCode = NullIfBlank(row.ModernTerritory)?.ToUpperInvariant(),
            HistoricalEntity = NullIfBlank(row.HistoricalEntity),
            AuthorityType = authorityType ?? AuthorityType.Uncertain,
            Authority = NullIfBlank(row.Authority),
            Ruler = NullIfBlank(row.Ruler),
            Dynasty = NullIfBlank(row.Dynasty),
            Denomination = NullIfBlank(row.Denomination),
            Material = NullIfBlank(row.Material),
            Mint = NullIfBlank(row.Mint),
            StartYear = startYear,
            EndYear = endYear,
            DateFrom = startYear,
            DateTo = endYear,
            ObverseLegend = NullIfBlank(row.ObverseLegend),
            ObverseDescription = NullIfBlank(row.ObverseDescriptionFr),
            ObverseDescriptionEn = NullIfBlank(row.ObverseDescriptionEn),
            ReverseLegend = NullIfBlank(row.ReverseLegend),
            ReverseDescription = NullIfBlank(row.ReverseDescriptionFr),
            ReverseDescriptionEn = NullIfBlank(row.ReverseDescriptionEn),
            ReferencePrimary = hasReference
                ? $"{row.ReferenceName} {row.ReferenceNumber}".Trim()
                : null,
            SourceUrl = NullIfBlank(row.SourceUrl),
            VerificationStatus = verification,
            // Le catalogue médiéval n'est pas antique.
            Culture = CoinCulture.Unknown,
        };

        // A structured reference is added only when a reference name exists; a missing number is
        // stored as an empty string.
        if (hasReference)
        {
            type.References.Add(new CoinReference
            {
                Catalogue = row.ReferenceName!.Trim(),
                Reference = (row.ReferenceNumber ?? "").Trim(),
            });
        }

        // The index is filled only for accepted types, so variants that point at a rejected type
        // are blocked later.
        result.Types.Add(type);
        typeByCode[code] = type;
        report.TypesAccepted++;
    }

    /// <summary>
    /// Needs the type pass to have finished, because the parent must already be in typeByCode. The
    /// checks are a present code, an unused code and a known parent; the dates, source and taxonomy
    /// are not required for a variant.
    /// </summary>
    private static void ImportVariant(
        MedievalCatalogCsvRow row,
        MedievalCatalogImportResult result,
        HashSet<string> seenCodes,
        Dictionary<string, CoinType> typeByCode)
    {
        var report = result.Report;
        var id = row.CatalogCode?.Trim() ?? $"ligne {row.LineNumber}";

        // The check uses the raw value, so a whitespace-only code is rejected with id set to the
        // trimmed empty string.
        if (string.IsNullOrWhiteSpace(row.CatalogCode))
        {
            report.Blocking(id, "variant : catalog_code manquant");
            report.RowsRejected++;
            return;
        }
        if (!seenCodes.Add(row.CatalogCode.Trim()))
        {
            report.Blocking(id, "variant : catalog_code dupliqué dans le lot");
            report.RowsRejected++;
            return;
        }

        var parentCode = row.ParentCode?.Trim();
        // The lookup ignores case, so a parent_code of "fr-001" finds a type coded "FR-001".
        if (string.IsNullOrWhiteSpace(parentCode) || !typeByCode.TryGetValue(parentCode, out var parent))
        {
            report.Blocking(id, $"variant : parent_code introuvable dans le lot (« {parentCode} »)");
            report.RowsRejected++;
            return;
        }

        // An unknown status is not reported for variants; it simply becomes NeedsReview.
        var status = ParseVerification(row.VerificationStatus, out _);
        // Linked to the parent by both CoinTypeId, read from parent.Id at this moment, and the
        // CoinType reference. The French and English obverse descriptions are stored as the
        // emission names. The reference columns are flattened into one string, built the same way
        // as ReferencePrimary.
        var variant = new CatalogCoinVariant
        {
            CoinTypeId = parent.Id,
            CoinType = parent,
            VariantCode = row.CatalogCode.Trim(),
            MintName = NullIfBlank(row.Mint),
            StartYear = ParseYear(row.StartYear),
            EndYear = ParseYear(row.EndYear),
            ObverseLegend = NullIfBlank(row.ObverseLegend),
            ReverseLegend = NullIfBlank(row.ReverseLegend),
            EmissionNameFr = NullIfBlank(row.ObverseDescriptionFr),
            EmissionNameEn = NullIfBlank(row.ObverseDescriptionEn),
            References = string.IsNullOrWhiteSpace(row.ReferenceName)
                ? null
                : $"{row.ReferenceName} {row.ReferenceNumber}".Trim(),
            VerificationStatus = status,
        };

        // Each variant is added both to its parent's collection and to the flat result list.
        parent.Variants.Add(variant);
        result.Variants.Add(variant);
        report.VariantsAccepted++;
    }

    /// <summary>
    /// Returns a trimmed value; whitespace-only becomes null.
    /// </summary>
    private static string? NullIfBlank(string? s) =>
        string.IsNullOrWhiteSpace(s) ? null : s.Trim();

    /// <summary>
    /// Accepts an optional leading sign and surrounding spaces: "-48" gives -48 and " 1180 " gives
    /// 1180. Thousands separators, decimals and empty input give null.
    /// </summary>
    private static int? ParseYear(string? s) =>
        int.TryParse((s ?? "").Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var y)
            ? y
            : null;

    /// <summary>
    /// Returns null only for a non-blank value that names no member; blank input maps directly to
    /// Uncertain.
    /// </summary>
    private static AuthorityType? ParseAuthorityType(string? s)
    {
        if (string.IsNullOrWhiteSpace(s)) return AuthorityType.Uncertain;
        // Enum.TryParse also accepts numeric strings, so "2" parses to whatever member has that
        // value; a number that names no member is unknown.
        return Enum.TryParse<AuthorityType>(s.Trim(), ignoreCase: true, out var v) && Enum.IsDefined(v) ? v : null;
    }

    /// <summary>
    /// Has three outcomes: a valid name or defined number returns that member with known set to
    /// true; blank returns NeedsReview with known set to true; anything else returns NeedsReview
    /// with known set to false.
    /// </summary>
    private static VerificationStatus ParseVerification(string? s, out bool known)
    {
        if (!string.IsNullOrWhiteSpace(s) &&
            Enum.TryParse<VerificationStatus>(s.Trim(), ignoreCase: true, out var v) && Enum.IsDefined(v))
        {
            known = true;
            return v;
        }
        known = string.IsNullOrWhiteSpace(s); // vide = statut par défaut, pas une erreur
        return VerificationStatus.NeedsReview;
    }

    /// <summary>
    /// Catalogues de référence connus — un nom absent de la liste n'est pas
    /// une erreur (le CSV a la priorité), mais il est signalé pour validation.
    /// </summary>
    private static readonly HashSet<string> KnownReferences = new(StringComparer.OrdinalIgnoreCase)
    {
        "Duplessy", "Ciani", "Poey d'Avant", "Boudeau", "SCBI", "EMC", "North",
        "Spink", "SCBC", "Elias", "CNI", "MEC", "Roberts", "Metcalf", "Lafaurie",
    };

    // ------------------------------------------------------------------
    // CSV — parseur tolérant (guillemets, virgules dans les champs, CRLF)
    // ------------------------------------------------------------------

    internal static List<MedievalCatalogCsvRow> ParseCsv(string text)
    {
        // Column positions come from the header names, so column order is free and extra columns
        // are ignored. A missing column gives null for every row.
        var records = SplitRecords(text);
        var rows = new List<MedievalCatalogCsvRow>();
        if (records.Count == 0) return rows;

        // Header names are trimmed and lowercased, so " Catalog_Code" matches. If a name repeats,
        // IndexOf keeps the first occurrence.
        var header = records[0].Select(h => h.Trim().ToLowerInvariant()).ToList();
        // Returns -1 for an absent column, which Get below turns into null.
        int Col(string name) => header.IndexOf(name);

        var cCatalog = Col("catalog_code");
        var cParent = Col("parent_code");
        var cLevel = Col("record_level");
        var cTerritory = Col("modern_territory");
        var cEntity = Col("historical_entity");
        var cAuthType = Col("authority_type");
        var cAuthority = Col("authority");
        var cRuler = Col("ruler");
        var cDynasty = Col("dynasty");
        var cDenom = Col("denomination");
        var cMaterial = Col("material");
        var cStart = Col("start_year");
        var cEnd = Col("end_year");
        var cMint = Col("mint");
        var cObvLeg = Col("obverse_legend");
        var cObvFr = Col("obverse_description_fr");
        var cObvEn = Col("obverse_description_en");
        var cRevLeg = Col("reverse_legend");
        var cRevFr = Col("reverse_description_fr");
        var cRevEn = Col("reverse_description_en");
        var cRefName = Col("reference_name");
        var cRefNum = Col("reference_number");
        var cSource = Col("source_url");
        var cVerif = Col("verification_status");

        for (var i = 1; i < records.Count; i++)
        {
            var r = records[i];
            // Skips a record made of one blank field, such as an empty line or a line with only
            // "\r\n". A line of commas only is kept and later rejected for its missing code.
            if (r.Count == 1 && string.IsNullOrWhiteSpace(r[0])) continue; // ligne vide

            // Short records are tolerated: any index past the end of the record reads as null.
            string? Get(int idx) => idx >= 0 && idx < r.Count ? r[idx] : null;

            // LineNumber is the record index plus one, with the header as 1. It counts records, so
            // a quoted field that contains a newline shifts the numbers of the rows after it
            // compared with physical lines.
            rows.Add(new MedievalCatalogCsvRow
            {
                LineNumber = i + 1,
                CatalogCode = Get(cCatalog),
                ParentCode = Get(cParent),
                RecordLevel = Get(cLevel),
                ModernTerritory = Get(cTerritory),
                HistoricalEntity = Get(cEntity),
                AuthorityType = Get(cAuthType),
                Authority = Get(cAuthority),
                Ruler = Get(cRuler),
                Dynasty = Get(cDynasty),
                Denomination = Get(cDenom),
                Material = Get(cMaterial),
                StartYear = Get(cStart),
                EndYear = Get(cEnd),
                Mint = Get(cMint),
                ObverseLegend = Get(cObvLeg),
                ObverseDescriptionFr = Get(cObvFr),
                ObverseDescriptionEn = Get(cObvEn),
                ReverseLegend = Get(cRevLeg),
                ReverseDescriptionFr = Get(cRevFr),
                ReverseDescriptionEn = Get(cRevEn),
                ReferenceName = Get(cRefName),
                ReferenceNumber = Get(cRefNum),
                SourceUrl = Get(cSource),
                VerificationStatus = Get(cVerif),
            });
        }

        return rows;
    }

    /// <summary>
    /// Runs a one-pass state machine over the characters. A comma ends a field and "\n" ends a
    /// record, both only outside quotes. "\r" is dropped outside quotes, so CRLF and LF both work.
    /// For example, a,"b,""c""",d gives the fields a, b,"c" and d.
    /// </summary>
    private static List<List<string>> SplitRecords(string text)
    {
        var records = new List<List<string>>();
        var field = new System.Text.StringBuilder();
        var row = new List<string>();
        var inQuotes = false;

        for (var i = 0; i < text.Length; i++)
        {
            var ch = text[i];
            // Inside quotes, commas, CR and LF are kept literally; only a quote character can
            // change state.
            if (inQuotes)
            {
                if (ch == '"')
                {
                    // A doubled quote is an escaped quote; i is advanced past the second one so
                    // that it does not close the field.
                    if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else
                    {
                        inQuotes = false;
                    }
                }
                else
                {
                    field.Append(ch);
                }
                continue;
            }

            switch (ch)
            {
                // A quote opens quoted mode even in the middle of a field: ab"c" reads as abc.
                case '"':
                    inQuotes = true;
                    break;
                case ',':
                    row.Add(field.ToString());
                    field.Clear();
                    break;
                // Removed only outside quotes; a CR inside a quoted field is kept.
                case '\r':
                    break;
                case '\n':
                    row.Add(field.ToString());
                    field.Clear();
                    records.Add(row);
                    row = new List<string>();
                    break;
                default:
                    field.Append(ch);
                    break;
            }
        }

        // Closes a last record that has no trailing newline. Text ending in "\n" adds nothing
        // here. An unclosed quote leaves the rest of the text in the final field.
        if (field.Length > 0 || row.Count > 0)
        {
            row.Add(field.ToString());
            records.Add(row);
        }

        return records;
    }

    /// <summary>
    /// Uses the same bounds rule as Get in ParseCsv: a negative or out-of-range index gives null.
    /// </summary>
    internal static string? Col(List<string> r, int i) => i >= 0 && i < r.Count ? r[i] : null;
}

/// <summary>Une ligne du CSV du catalogue médiéval.</summary>
public sealed class MedievalCatalogCsvRow
{
    public int LineNumber { get; set; }
    public string? CatalogCode { get; set; }
    public string? ParentCode { get; set; }
    public string? RecordLevel { get; set; }
    public string? ModernTerritory { get; set; }
    public string? HistoricalEntity { get; set; }
    public string? AuthorityType { get; set; }
    public string? Authority { get; set; }
    public string? Ruler { get; set; }
    public string? Dynasty { get; set; }
    public string? Denomination { get; set; }
    public string? Material { get; set; }
    public string? StartYear { get; set; }
    public string? EndYear { get; set; }
    public string? Mint { get; set; }
    public string? ObverseLegend { get; set; }
    public string? ObverseDescriptionFr { get; set; }
    public string? ObverseDescriptionEn { get; set; }
    public string? ReverseLegend { get; set; }
    public string? ReverseDescriptionFr { get; set; }
    public string? ReverseDescriptionEn { get; set; }
    public string? ReferenceName { get; set; }
    public string? ReferenceNumber { get; set; }
    public string? SourceUrl { get; set; }
    public string? VerificationStatus { get; set; }

    /// <summary>
    /// Only "variant" counts, ignoring case and surrounding spaces. Any other record_level,
    /// including blank, is treated as a root type.
    /// </summary>
    public bool IsVariant =>
        string.Equals(RecordLevel?.Trim(), "variant", StringComparison.OrdinalIgnoreCase);
}
