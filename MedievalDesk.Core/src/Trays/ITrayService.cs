/*
 * Tray contract: a tray is a grid made from a name, row and column counts and a location, and
 * coins are listed per tray or as unassigned. Coins move onto grid positions through AssignAsync
 * and off through UnassignAsync.
 */
using MedievalDesk.Core.Entities;

namespace MedievalDesk.Core.Trays;

public interface ITrayService
{
    Task<IReadOnlyList<Tray>> GetAllAsync(CancellationToken ct = default);
    /// <summary>
    /// rows and columns fix the grid dimensions that AssignAsync positions refer to.
    /// </summary>
    Task<Guid> CreateAsync(string name, int rows, int columns, string location, CancellationToken ct = default);
    Task RenameAsync(Guid id, string name, string location, CancellationToken ct = default);
    Task DeleteAsync(Guid id, CancellationToken ct = default);

    Task<IReadOnlyList<CollectionCoin>> GetTrayCoinsAsync(Guid trayId, CancellationToken ct = default);
    Task<IReadOnlyList<CollectionCoin>> GetUnassignedAsync(CancellationToken ct = default);

    /// <summary>
    /// Places a coin on a grid position; displaced coins fall back to unassigned.
    /// </summary>
    Task AssignAsync(Guid coinId, Guid trayId, int position, CancellationToken ct = default);

    /// <summary>
    /// Counterpart to AssignAsync for one coin; unassigned coins are what GetUnassignedAsync lists.
    /// </summary>
    Task UnassignAsync(Guid coinId, CancellationToken ct = default);
}
