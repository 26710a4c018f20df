namespace MedievalDesk.App.Services;

/// <summary>
/// The string table: each key's French and English text.
/// </summary>
public static class Strings
{
    private static readonly Dictionary<string, (string Fr, string En)> Table = new()
    {
    };

    public static IReadOnlyDictionary<string, string> French { get; } = Table.ToDictionary(e => e.Key, e => e.Value.Fr);
    public static IReadOnlyDictionary<string, string> English { get; } = Table.ToDictionary(e => e.Key, e => e.Value.En);
}
