namespace MedievalDesk.Core.Product;

/// <summary>
/// The product configuration.
/// </summary>
public record ProductConfig;
