namespace MedievalDesk.App.ViewModels;

/// <summary>
/// Catalogue des dénominations médiévales (France, Espagne, Italie,
/// royaumes germaniques…).
/// </summary>
public static class DenominationCatalog
{
    /// <summary>
    /// The array is static readonly, but its elements can still be reassigned by any caller.
    /// Entries are grouped by the comments above each run. The order is kept as written and is not
    /// sorted.
    /// </summary>
    public static readonly string[] All =
    {
        // Royaume de France — Denier
        "Denier", "Obole", "Denier parisis", "Denier tournois",
        // Gros
        "Gros", "Gros tournois",
        // Blanc
        "Blanc", "Grosso", "Groschen",
        // Pfennig
        "Pfennig",
        // Angleterre — Penny
        "Penny",
        // Penning
        "Penning",
        // Espagne — Dinero
        "Dinero", "Croat",
        // Florentins
        "Florin", "Ducat",
        // Français or
        "Écu d'or", "Agnel d'or", "Mouton d'or",
        "Franc à cheval", "Franc à pied",
        // Anglais or
        "Royal d'or", "Salut d'or", "Noble",
        // Divers
        "Dobla", "Augustale"
    };
}
