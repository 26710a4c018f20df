/*
 * Immutable record pairing a label and count with a bar percentage.
 */
namespace MedievalDesk.App.ViewModels;

public record TopAuthorityItem(string Label, int Count, double BarPercent);
