namespace MedievalDesk.Core.Entities;

/// <summary>
/// A picture of one side, belonging either to a coin type or to a collection coin.
/// </summary>
public class ImageAsset
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public Guid? CoinTypeId { get; set; }
    public CoinType? CoinType { get; set; }
    public Guid? CollectionCoinId { get; set; }
    public CollectionCoin? CollectionCoin { get; set; }
    public ImageSide Side { get; set; }
    /// <summary>
    /// Relative to the data folder when the file is in our store.
    /// </summary>
    public string LocalPath { get; set; } = "";
    public bool IsUserOwned { get; set; }
    public string? Sha256 { get; set; }
    public string? PerceptualHash { get; set; }
    public string? RightsStatus { get; set; }
    public string? LicenseName { get; set; }
}
