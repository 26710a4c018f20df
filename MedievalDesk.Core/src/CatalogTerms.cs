/*
 * Turns French catalogue terms into English display text when English mode is on, and otherwise
 * returns the French unchanged. Each public wrapper sends its input through Translate, which
 * checks the English flag, runs an English lookup and falls back to the input when that lookup
 * returns null. Lookups use case-insensitive dictionaries. Authority and dynasty names also match
 * a title or "Maison" prefix followed by a French "de / du / d'" place phrase, which is rebuilt as
 * "of" plus the translated place. Territory, authority-type and verification labels come from
 * fixed French/English pairs, and FromDisplay maps a display string back to its French source.
 */
namespace MedievalDesk.Core;

public static class CatalogTerms
{
    /// <summary>
    /// Evaluated on every access, so a change in the provider takes effect at once; with no
    /// provider set the result is false and French is shown.
    /// </summary>
    public static bool English => Entities.CoinType.IsEnglishProvider?.Invoke() ?? false;

    /// <summary>
    /// These wrappers give back the input itself in French mode or when no English entry matches,
    /// so an unknown term still shows in its French form.
    /// </summary>
    public static string Material(string french) => Translate(french, MaterialEnglish);
    public static string Denomination(string french) => Translate(french, DenominationEnglish);
    public static string Authority(string french) => Translate(french, AuthorityEnglish);
    public static string Dynasty(string french) => Translate(french, DynastyEnglish);
    public static string Ruler(string french) => Translate(french, RulerEnglish);

    /// <summary>
    /// Codes match without regard to case and unknown codes come back unchanged, so in English mode
    /// "gb" gives "British Isles" while "XX" gives "XX".
    /// </summary>
    public static string Territory(string code)
        => Territories.TryGetValue(code, out var terms) ? (English ? terms.En : terms.Fr) : code;

    public static IEnumerable<string> TerritoryCodes => Territories.Keys;

    /// <summary>
    /// A value missing from AuthorityTypes falls back to the enum member's name rather than
    /// failing.
    /// </summary>
    public static string AuthorityTypeLabel(AuthorityType type)
        => AuthorityTypes.TryGetValue(type, out var terms) ? (English ? terms.En : terms.Fr) : type.ToString();

    public static string VerificationLabel(VerificationStatus status)
        => Verifications.TryGetValue(status, out var terms) ? (English ? terms.En : terms.Fr) : status.ToString();

    /// <summary>
    /// These lookups ignore the English flag and return null when nothing matches; Translate relies
    /// on that null to fall back to the French text.
    /// </summary>
    public static string? MaterialEnglish(string french) => Lookup(MaterialsEn, french);
    public static string? DenominationEnglish(string french) => Lookup(DenominationsEn, french);
    public static string? DynastyEnglish(string french) => DynastyPattern(french);
    public static string? RulerEnglish(string french) => Lookup(RulersEn, french);

    /// <summary>
    /// Full names in WholeTermsEn are tried first, then each TitlesEn prefix in array order, and
    /// the first prefix whose remainder is a place phrase wins. Example: "Duc de Bourgogne" matches
    /// "Duc", OfPlace turns "de Bourgogne" into "of Burgundy", giving "Duke of Burgundy". If no
    /// prefix leads to a place phrase, as with "Roi Philippe", the result is null.
    /// </summary>
    public static string? AuthorityEnglish(string french)
    {
        if (string.IsNullOrWhiteSpace(french)) return null;
        var value = french.Trim();
        if (WholeTermsEn.TryGetValue(value, out var whole)) return whole;
        foreach (var (prefix, english) in TitlesEn)
        {
            // Requiring a space after the prefix makes it match only a whole word, so "Comte" does
            // not fire on "Comtesse de Flandre", and accent differences such as "Comte" against
            // "Comté" never match under ordinal comparison.
            if (value.StartsWith(prefix + " ", StringComparison.OrdinalIgnoreCase))
            {
                // Skips the prefix and its following space, handing OfPlace text that starts at
                // "de", "du" or "d'".
                var of = OfPlace(value[(prefix.Length + 1)..]);
                if (of is not null) return $"{english} {of}";
            }
        }
        return null;
    }

    /// <summary>
    /// Tries the fixed dynasty names first, then the "Maison" pattern. Example: "Maison de Savoie"
    /// gives "House of Savoy". "Maison d'Anjou" gives "House of Anjou", with the place kept as
    /// written because Anjou has no entry.
    /// </summary>
    private static string? DynastyPattern(string french)
    {
        if (string.IsNullOrWhiteSpace(french)) return null;
        var value = french.Trim();
        if (DynastiesEn.TryGetValue(value, out var whole)) return whole;
        if (value.StartsWith("Maison ", StringComparison.OrdinalIgnoreCase))
        {
            // "Maison" itself matches without regard to case, but OfPlace compares its particles
            // case-sensitively, so "Maison De Savoie" returns null.
            var of = OfPlace(value["Maison ".Length..]);
            if (of is not null) return $"House {of}";
        }
        return null;
    }

    /// <summary>
    /// Returns null unless the text starts with one of the listed French particles. A place with no
    /// PlacesEn entry is kept verbatim after "of".
    /// </summary>
    private static string? OfPlace(string rest)
    {
        string place;
        // "de la " is tested before "de ", so the article stays with the place: "de la Marche"
        // looks up "la Marche" and yields "of La Marche".
        if (rest.StartsWith("de la ", StringComparison.Ordinal)) place = "la " + rest["de la ".Length..];
        else if (rest.StartsWith("de ", StringComparison.Ordinal)) place = rest["de ".Length..];
        else if (rest.StartsWith("d'", StringComparison.Ordinal) || rest.StartsWith("d’", StringComparison.Ordinal)) place = rest[2..];
        else if (rest.StartsWith("du ", StringComparison.Ordinal)) place = rest["du ".Length..];
        else return null;
        // Example: "du Puy" strips to "Puy", which PlacesEn maps to "Le Puy", giving "of Le Puy".
        return "of " + (PlacesEn.TryGetValue(place, out var english) ? english : place);
    }

    /// <summary>
    /// Inverse of the display functions: each French candidate is converted and compared with the
    /// shown text ignoring case, and the first hit wins. Example: "gold" with Material over a list
    /// holding "Or" returns "Or". With no hit the display text is returned as given, so typed or
    /// already-French input passes through.
    /// </summary>
    public static string FromDisplay(string display, IEnumerable<string> frenchValues, Func<string, string> toDisplay)
    {
        foreach (var french in frenchValues)
            if (string.Equals(toDisplay(french), display, StringComparison.OrdinalIgnoreCase)) return french;
        return display;
    }

    /// <summary>
    /// Trims the input before lookup, so " Or " still finds "Or". A null input gives null.
    /// </summary>
    private static string? Lookup(Dictionary<string, string> en, string? french)
        => french is not null && en.TryGetValue(french.Trim(), out var english) ? english : null;

    private static string Translate(string french, Func<string, string?> english)
    {
        // Blank input is handed back as given, and French mode skips the lookup entirely.
        if (string.IsNullOrWhiteSpace(french) || !English) return french;
        return english(french) ?? french;
    }

    /// <summary>
    /// Keys carry their accents as written, and case is ignored only under ordinal comparison, so
    /// "OR" matches but "Electrum" without the accent does not.
    /// </summary>
    private static readonly Dictionary<string, string> MaterialsEn = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Or"] = "Gold", ["Argent"] = "Silver", ["Billon"] = "Billon", ["Électrum"] = "Electrum",
        ["Bronze"] = "Bronze", ["Cuivre"] = "Copper", ["Orichalque"] = "Orichalcum", ["Potin"] = "Potin",
        ["Étain"] = "Tin", ["Plomb"] = "Lead", ["Fourrée"] = "Plated (fourrée)"
    };

    private static readonly Dictionary<string, string> DenominationsEn = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Souverain"] = "Sovereign", ["Gros de Prague"] = "Prague groschen",
        ["Pfennig viennois"] = "Vienna pfennig", ["Grosso romain"] = "Roman grosso",
        ["Ange d'or"] = "Gold angel"
    };

    /// <summary>
    /// Checked before the "Maison" pattern, so these fixed names never go through OfPlace.
    /// </summary>
    private static readonly Dictionary<string, string> DynastiesEn = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Anglo-Saxons"] = "Anglo-Saxons", ["Bosonides"] = "Bosonids", ["Capétiens"] = "Capetians",
        ["Capétiens de Bourgogne"] = "Capetian House of Burgundy", ["Carolingiens"] = "Carolingians",
        ["Normands"] = "Normans", ["Plantagenêt"] = "Plantagenet", ["Přemyslides"] = "Přemyslids",
        ["Robertiens"] = "Robertians"
    };

    private static readonly Dictionary<string, string> RulersEn = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Alfred le Grand"] = "Alfred the Great", ["Alphonse Ier"] = "Alfonso I", ["Alphonse X"] = "Alfonso X",
        ["Amédée VI"] = "Amadeus VI", ["Bohémond III"] = "Bohemond III", ["Boleslas Ier"] = "Bolesław I",
        ["Charles IV le Bel"] = "Charles IV the Fair", ["Charles Ier d'Anjou"] = "Charles I of Anjou",
        ["Charles le Chauve"] = "Charles the Bald", ["Charles le Gros"] = "Charles the Fat",
        ["Charles le Simple"] = "Charles the Simple", ["Cnut le Grand"] = "Cnut the Great",
        ["David Ier"] = "David I", ["Eudes"] = "Odo", ["Eudes III"] = "Odo III",
        ["Frédéric II"] = "Frederick II", ["Guillaume le Conquérant"] = "William the Conqueror",
        ["Henri Ier"] = "Henry I", ["Henri II"] = "Henry II", ["Henri III"] = "Henry III", ["Henri VII"] = "Henry VII",
        ["Hugues Capet"] = "Hugh Capet", ["Jean II le Bon"] = "John II the Good", ["Jean III"] = "John III",
        ["Jean IV"] = "John IV", ["Jean de Berry"] = "John of Berry", ["Jean sans Terre"] = "John Lackland",
        ["Lothaire"] = "Lothair", ["Louis II le Bègue"] = "Louis II the Stammerer", ["Louis VI le Gros"] = "Louis VI the Fat",
        ["Louis X le Hutin"] = "Louis X the Quarrelsome", ["Louis de Male"] = "Louis of Male",
        ["Louis le Pieux"] = "Louis the Pious", ["Philippe Ier"] = "Philip I", ["Philippe II Auguste"] = "Philip II Augustus",
        ["Philippe III le Hardi"] = "Philip III the Bold", ["Philippe IV le Bel"] = "Philip IV the Fair",
        ["Philippe V le Long"] = "Philip V the Tall", ["Philippe VI de Valois"] = "Philip VI of Valois",
        ["Pierre Ier"] = "Peter I", ["Pierre III"] = "Peter III", ["Pépin le Bref"] = "Pepin the Short",
        ["Raoul"] = "Rudolph", ["Richard Ier"] = "Richard I", ["Robert Ier"] = "Robert I",
        ["Robert Ier (Bruce)"] = "Robert I (the Bruce)", ["Robert II le Pieux"] = "Robert II the Pious",
        ["Thibaut II"] = "Theobald II", ["Venceslas II"] = "Wenceslaus II", ["Édouard Ier"] = "Edward I",
        ["Édouard III"] = "Edward III", ["Édouard IV"] = "Edward IV", ["Édouard le Confesseur"] = "Edward the Confessor",
        ["Étienne Ier"] = "Stephen I"
    };

    /// <summary>
    /// Whole names are tried before any title prefix. This keeps entries such as "Royaume des
    /// Francs" and "Dauphiné de Viennois" whole, which the prefix path would otherwise return as
    /// null or translate differently.
    /// </summary>
    private static readonly Dictionary<string, string> WholeTermsEn = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Empereur"] = "Emperor", ["Empire carolingien"] = "Carolingian Empire",
        ["Francie occidentale"] = "West Francia", ["États pontificaux"] = "Papal States",
        ["Abbaye de Saint-Martin de Tours"] = "Abbey of Saint-Martin of Tours",
        ["Roi des Francs"] = "King of the Franks", ["Royaume des Francs"] = "Kingdom of the Franks",
        ["Dauphiné de Viennois"] = "Dauphiné of Viennois"
    };

    /// <summary>
    /// An array, not a dictionary, because matching walks it in order and stops at the first prefix
    /// whose remainder forms a place phrase.
    /// </summary>
    private static readonly (string Prefix, string English)[] TitlesEn =
    [
        ("Prince-évêque", "Prince-Bishop"), ("Archevêque", "Archbishop"), ("Archevêché", "Archbishopric"),
        ("Margraviat", "Margraviate"), ("Principauté", "Principality"), ("République", "Republic"),
        ("Seigneurie", "Lordship"), ("Seigneur", "Lord"), ("Margrave", "Margrave"), ("Royaume", "Kingdom"),
        ("Vicomté", "Viscounty"), ("Vicomte", "Viscount"), ("Commune", "Commune"), ("Dauphin", "Dauphin"),
        ("Évêché", "Bishopric"), ("Évêque", "Bishop"), ("Prince", "Prince"), ("Duché", "Duchy"),
        ("Comté", "County"), ("Comte", "Count"), ("Sénat", "Senate"), ("Doge", "Doge"),
        ("Sire", "Lord"), ("Duc", "Duke"), ("Roi", "King")
    ];

    /// <summary>
    /// "la Marche" includes its article because OfPlace keeps "la " when it strips "de la ".
    /// </summary>
    private static readonly Dictionary<string, string> PlacesEn = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Angleterre"] = "England", ["Antioche"] = "Antioch", ["Autriche"] = "Austria", ["Barcelone"] = "Barcelona",
        ["Bohême"] = "Bohemia", ["Bourgogne"] = "Burgundy", ["Bourgogne-Castille"] = "Burgundy-Castile",
        ["Bretagne"] = "Brittany", ["Castille"] = "Castile", ["Danemark"] = "Denmark", ["Écosse"] = "Scotland",
        ["Flandre"] = "Flanders", ["Gênes"] = "Genoa", ["Hongrie"] = "Hungary", ["Irlande"] = "Ireland",
        ["la Marche"] = "La Marche", ["Mercie"] = "Mercia", ["Misnie"] = "Meissen", ["Normandie"] = "Normandy",
        ["Pise"] = "Pisa", ["Pologne"] = "Poland", ["Puy"] = "Le Puy", ["Savoie"] = "Savoy", ["Sicile"] = "Sicily",
        ["Venise"] = "Venice"
    };

    // code → (French display, English display).
    private static readonly Dictionary<string, (string Fr, string En)> Territories =
        new(StringComparer.OrdinalIgnoreCase)
        {
            ["FR"] = ("France", "France"),
            ["GB"] = ("Îles Britanniques", "British Isles"),
            ["IT"] = ("Italie", "Italy"),
            ["DE"] = ("Saint-Empire / Allemagne", "Holy Roman Empire / Germany"),
            ["ES"] = ("Péninsule Ibérique", "Iberian Peninsula"),
            ["BE"] = ("Bourgogne / Pays-Bas", "Burgundy / Low Countries"),
            ["CZ"] = ("Bohême", "Bohemia"),
            ["NL"] = ("Pays-Bas", "Netherlands"),
            ["PT"] = ("Portugal", "Portugal"),
            ["IE"] = ("Irlande", "Ireland"),
            ["HU"] = ("Hongrie", "Hungary"),
            ["PL"] = ("Pologne", "Poland"),
            ["AT"] = ("Autriche", "Austria"),
            ["SY"] = ("Antioche (Syrie)", "Antioch (Syria)"),
            ["LB"] = ("Tripoli (Liban)", "Tripoli (Lebanon)"),
            ["DK"] = ("Danemark", "Denmark")
        };

    /// <summary>
    /// Labels for enum values absent here fall back to the value's name in AuthorityTypeLabel.
    /// </summary>
    private static readonly Dictionary<AuthorityType, (string Fr, string En)> AuthorityTypes = new()
    {
        [AuthorityType.Royal] = ("Royale", "Royal"),
        [AuthorityType.Imperial] = ("Impériale", "Imperial"),
        [AuthorityType.Feudal] = ("Féodale", "Feudal"),
        [AuthorityType.Ecclesiastical] = ("Ecclésiastique", "Ecclesiastical"),
        [AuthorityType.Municipal] = ("Municipale", "Municipal"),
        [AuthorityType.Republic] = ("République", "Republic"),
        [AuthorityType.MilitaryOrder] = ("Ordre militaire", "Military order"),
        [AuthorityType.CrusaderState] = ("État croisé", "Crusader state"),
        [AuthorityType.TribalOrRegional] = ("Tribale / régionale", "Tribal / regional"),
        [AuthorityType.Uncertain] = ("Incertaine", "Uncertain")
    };

    /// <summary>
    /// Deprecated is shown as "Retiré" or "Withdrawn". Any status missing from this table is shown
    /// by its enum name.
    /// </summary>
    private static readonly Dictionary<VerificationStatus, (string Fr, string En)> Verifications = new()
    {
        [VerificationStatus.Draft] = ("Brouillon", "Draft"),
        [VerificationStatus.NeedsReview] = ("À vérifier", "Needs review"),
        [VerificationStatus.Verified] = ("Vérifié", "Verified"),
        [VerificationStatus.Contested] = ("Contesté", "Contested"),
        [VerificationStatus.Deprecated] = ("Retiré", "Withdrawn")
    };
}
