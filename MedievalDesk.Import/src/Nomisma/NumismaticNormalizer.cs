/*
 * Maps raw metal and denomination values, either abbreviations or English names, onto French
 * labels through two case-insensitive lookup tables. The input is trimmed before the lookup, and a
 * value with no entry comes back exactly as given, untrimmed. Blank or null input is returned
 * unchanged.
 */
using System;
using System.Collections.Generic;

namespace MedievalDesk.Import.Nomisma;

public static class NumismaticNormalizer
{
    private static readonly Dictionary<string, string> Materials =
        new(StringComparer.OrdinalIgnoreCase)
        {
            ["ar"] = "Argent",
            ["av"] = "Or",
            ["ae"] = "Bronze",
            ["aes"] = "Bronze",
            ["el"] = "Électrum",
            ["bi"] = "Billon",
            ["pb"] = "Plomb",
            ["or"] = "Orichalque",
            ["cu"] = "Cuivre",
            ["silver"] = "Argent",
            ["gold"] = "Or",
            ["bronze"] = "Bronze",
            ["copper"] = "Cuivre",
            ["lead"] = "Plomb",
            ["billon"] = "Billon",
            ["electrum"] = "Électrum",
            ["potin"] = "Potin",
            ["tin"] = "Étain",
        };

    private static readonly Dictionary<string, string> Denominations =
        new(StringComparer.OrdinalIgnoreCase)
        {
            ["denarius"] = "Denier",
            ["aureus"] = "Aureus",
            ["sestertius"] = "Sesterce",
            ["dupondius"] = "Dupondius",
            ["as"] = "As",
            ["antoninianus"] = "Antoninien",
            ["quinarius"] = "Quinaire",
            ["semis"] = "Semis",
            ["quadrans"] = "Quadrans",
            ["solidus"] = "Solidus",
            ["follis"] = "Follis",
            ["nummus"] = "Nummus",
            ["siliqua"] = "Silique",
            ["miliarense"] = "Miliarensis",
            ["tremissis"] = "Trémissis",
            ["stater"] = "Statère",
            ["quarter stater"] = "Quart de statère",
            ["drachm"] = "Drachme",
            ["drachma"] = "Drachme",
            ["hemidrachm"] = "Hémidrachme",
            ["tetradrachm"] = "Tétradrachme",
            ["obol"] = "Obole",
            ["unit"] = "Bronze",
        };

    /// <summary>
    /// " AR " is trimmed and found, giving "Argent"; "silver" also gives "Argent". An unknown value
    /// such as " Fer " comes back as " Fer ", with its spaces.
    /// </summary>
    public static string Material(string raw) =>
        string.IsNullOrWhiteSpace(raw) ? raw :
        Materials.TryGetValue(raw.Trim(), out var m) ? m : raw;

    /// <summary>
    /// "drachm" and "drachma" both give "Drachme". Multi-word keys such as "quarter stater" match
    /// only with exactly one inner space, since only the ends are trimmed.
    /// </summary>
    public static string Denomination(string raw) =>
        string.IsNullOrWhiteSpace(raw) ? raw :
        Denominations.TryGetValue(raw.Trim(), out var d) ? d : raw;
}
