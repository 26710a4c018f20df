/*
 * Positional records carry dashboard data: a featured coin's display text and image paths, owned
 * versus catalogue type counts per entity, an entity's type count with optional year bounds, and a
 * summary combining these.
 */
using System;
using System.Collections.Generic;
using MedievalDesk.Core.Entities;

namespace MedievalDesk.Core.Dashboard;

public record FeaturedCoin(
    Guid Id,
    string Title,
    string Subtitle,
    string Authority,
    string Mint,
    string DateText,
    string Material,
    string Reference,
    string ObverseLegend,
    string ReverseLegend,
    string ObverseDescription,
    string ObverseImagePath,
    string ReverseImagePath,
    string? TypeFormat = null,
    string? WeightText = null,
    string? DiameterText = null,
    string? AxisText = null);

public record EntityProgress(
    string Entity,
    int OwnedTypes,
    int CatalogueTypes);

public record EntityFact(
    string Entity,
    int Types,
    int? FromYear,
    int? ToYear);

/// <summary>
/// Highlight, OldestType and TopEntity are nullable, so a summary can be built without them.
/// </summary>
public record TickerInsights(
    int CatalogueTypes,
    int OwnedTypes,
    IReadOnlyList<EntityProgress> Entities,
    CoinType? Highlight,
    CoinType? OldestType,
    EntityFact? TopEntity);
