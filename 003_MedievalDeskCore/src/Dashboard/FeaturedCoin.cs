using System;
using System.Collections.Generic;
using MedievalDesk.Core.Entities;

namespace MedievalDesk.Core.Dashboard;

/// <summary>
/// Record equality compares every property by value, so two cards with the same texts and paths but
/// different Ids are unequal.
/// </summary>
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
    string? AxisText = null)
{
    /// <summary>
    /// Each property is declared explicitly with the same name as its parameter, so the record uses
    /// these declarations instead of generating its own, and Deconstruct still follows the
    /// parameter order.
    /// </summary>
    public Guid Id { get; init; } = Id;
    public string Title { get; init; } = Title;
    public string Subtitle { get; init; } = Subtitle;
    public string Authority { get; init; } = Authority;
    public string Mint { get; init; } = Mint;
    public string DateText { get; init; } = DateText;
    public string Material { get; init; } = Material;
    public string Reference { get; init; } = Reference;
    public string ObverseLegend { get; init; } = ObverseLegend;
    public string ReverseLegend { get; init; } = ReverseLegend;
    public string ObverseDescription { get; init; } = ObverseDescription;
    public string ObverseImagePath { get; init; } = ObverseImagePath;
    public string ReverseImagePath { get; init; } = ReverseImagePath;
    public string? TypeFormat { get; init; } = TypeFormat;
    public string? WeightText { get; init; } = WeightText;
    public string? DiameterText { get; init; } = DiameterText;
    public string? AxisText { get; init; } = AxisText;
}

/// <summary>
/// Nothing here keeps OwnedTypes at or below CatalogueTypes, nor CatalogueTypes above zero.
/// </summary>
public record EntityProgress(
    string Entity,
    int OwnedTypes,
    int CatalogueTypes)
{
    public string Entity { get; init; } = Entity;
    public int OwnedTypes { get; init; } = OwnedTypes;
    public int CatalogueTypes { get; init; } = CatalogueTypes;
}

/// <summary>
/// FromYear and ToYear are nullable, so a fact may carry no year range, or only one end of it.
/// </summary>
public record EntityFact(
    string Entity,
    int Types,
    int? FromYear,
    int? ToYear)
{
    public string Entity { get; init; } = Entity;
    public int Types { get; init; } = Types;
    public int? FromYear { get; init; } = FromYear;
    public int? ToYear { get; init; } = ToYear;
}

/// <summary>
/// Entities is compared by list reference in record equality, so two summaries with equal contents
/// but separate lists are unequal.
/// </summary>
public record TickerInsights(
    int CatalogueTypes,
    int OwnedTypes,
    IReadOnlyList<EntityProgress> Entities,
    CoinType? Highlight,
    CoinType? OldestType,
    EntityFact? TopEntity)
{
    public int CatalogueTypes { get; init; } = CatalogueTypes;
    public int OwnedTypes { get; init; } = OwnedTypes;
    public IReadOnlyList<EntityProgress> Entities { get; init; } = Entities;
    public CoinType? Highlight { get; init; } = Highlight;
    public CoinType? OldestType { get; init; } = OldestType;
    public EntityFact? TopEntity { get; init; } = TopEntity;
}
