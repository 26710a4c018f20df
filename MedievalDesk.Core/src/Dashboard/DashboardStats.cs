namespace MedievalDesk.Core.Dashboard;

/// <summary>
/// Figures for the start screen.
/// </summary>
public record DashboardStats;
