/*
 * Holds a success flag, optional catalogue fields such as authority, mint and legends, and
 * confidence or error text.
 */
namespace MedievalDesk.Core.Vision;

public record VisionResult(
    bool Success,
    string? Authority,
    string? Denomination,
    string? Mint,
    string? Material,
    string? DateText,
    string? ObverseLegend,
    string? ReverseLegend,
    string? Description,
    string? Confidence,
    string? Error);
