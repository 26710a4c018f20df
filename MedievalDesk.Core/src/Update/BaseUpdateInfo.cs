/*
 * Holds an update's version, download URL, checksum and size in bytes.
 */
namespace MedievalDesk.Core.Update;

public record BaseUpdateInfo(string? Version, string? Url, string? Checksum, long SizeBytes);
