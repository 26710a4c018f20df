/*
 * Collects the outcome of one import batch as lists of (id, reason) pairs sorted into categories,
 * plus row counters, and can render them as a text summary. The importer fills it through the
 * short adder methods and bumps the counters directly. Entries keep their insertion order, and one
 * row can appear in several categories.
 */
using System.Text;

namespace MedievalDesk.Import.Medieval;

/// <summary>
/// Rapport d'un lot d'import du catalogue médiéval.
///
/// Mêmes catégories que le rapport Nomisma : erreurs bloquantes,
/// avertissements, taxonomies inconnues, doublons probables, images
/// manquantes, droits incomplets, références non reconnues.
/// </summary>
public sealed class MedievalCatalogImportReport
{
    public List<(string Id, string Reason)> BlockingErrors { get; } = new();
    public List<(string Id, string Reason)> Warnings { get; } = new();
    public List<(string Id, string Reason)> UnknownTaxonomies { get; } = new();
    public List<(string Id, string Reason)> ProbableDuplicates { get; } = new();
    public List<(string Id, string Reason)> MissingImages { get; } = new();
    public List<(string Id, string Reason)> IncompleteRights { get; } = new();
    public List<(string Id, string Reason)> UnrecognizedReferences { get; } = new();

    public int RowsRead { get; set; }
    public int TypesAccepted { get; set; }
    public int VariantsAccepted { get; set; }
    public int RowsRejected { get; set; }

    /// <summary>
    /// True after any rejected row. Rows are still accepted around the rejected ones, so this flag
    /// does not mean the result is empty.
    /// </summary>
    public bool HasBlockingErrors => BlockingErrors.Count > 0;

    public void Blocking(string id, string reason) => BlockingErrors.Add((id, reason));
    public void Warn(string id, string reason) => Warnings.Add((id, reason));
    public void UnknownTaxonomy(string id, string reason) => UnknownTaxonomies.Add((id, reason));
    public void Duplicate(string id, string reason) => ProbableDuplicates.Add((id, reason));
    public void MissingImage(string id, string reason) => MissingImages.Add((id, reason));
    public void UnrecognizedReference(string id, string reason) => UnrecognizedReferences.Add((id, reason));

    /// <summary>
    /// Prints counters and the size of each category in a fixed order, without the individual ids
    /// or reasons.
    /// </summary>
    public string ToSummary()
    {
        var sb = new StringBuilder();
        sb.AppendLine("=== Import catalogue médiéval ===");
        sb.AppendLine($"Lignes lues              {RowsRead}");
        sb.AppendLine($"Types acceptés           {TypesAccepted}");
        sb.AppendLine($"Variantes acceptées      {VariantsAccepted}");
        sb.AppendLine($"Lignes rejetées          {RowsRejected}");
        sb.AppendLine($"Erreurs bloquantes       {BlockingErrors.Count}");
        sb.AppendLine($"Avertissements           {Warnings.Count}");
        sb.AppendLine($"Taxonomies inconnues     {UnknownTaxonomies.Count}");
        sb.AppendLine($"Doublons probables       {ProbableDuplicates.Count}");
        sb.AppendLine($"Images manquantes        {MissingImages.Count}");
        sb.AppendLine($"Droits incomplets        {IncompleteRights.Count}");
        sb.AppendLine($"Références non reconnues  {UnrecognizedReferences.Count}");
        return sb.ToString();
    }
}
