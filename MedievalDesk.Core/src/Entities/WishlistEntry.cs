namespace MedievalDesk.Core.Entities;

/// <summary>
/// A wanted coin type in the user database's Wishlist table.
/// </summary>
public class WishlistEntry
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public Guid CoinTypeId { get; set; }
    public string? Notes { get; set; }
    public decimal? TargetPrice { get; set; }
    public int? Priority { get; set; }
    public DateTime AddedAt { get; set; }
}
