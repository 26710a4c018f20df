/*
 * Builds one catalog grid row from a CoinType by resolving display text through fallbacks and
 * choosing image paths, with user photos first. Only the selection and wanted flags change
 * afterwards, through the toolkit's generated notifying properties.
 */
using MedievalDesk.App.Services;
using MedievalDesk.Core;
using MedievalDesk.Core.Entities;

namespace MedievalDesk.App.ViewModels;

/// <summary>Row in the catalog grid.</summary>
public partial class CoinTypeListItem : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
{
    public Guid Id { get; }
    public string Authority { get; }
    public string Denomination { get; }
    public string MintAndDate { get; }
    public string Reference { get; }
    public string Material { get; }
    public string TitleLabel { get; }
    public string? ObverseImagePath { get; }
    public string? ReverseImagePath { get; }
    public string? ImagePath => ObverseImagePath;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private bool _isSelected;

    /// <summary>Placeholder card — listed in the wishlist but not yet owned.</summary>
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private bool _isWanted;

    public bool HasImage => !string.IsNullOrWhiteSpace(ObverseImagePath);
    public bool HasReverse => !string.IsNullOrWhiteSpace(ReverseImagePath);

    public CoinTypeListItem(CoinType t, string? userObverse = null, string? userReverse = null, bool wanted = false)
    {
        Id = t.Id;
        // Ruler wins over authority. If both are null or whitespace, the localized
        // unknown-authority text is used; for example, ruler " " and authority "X" gives "X".
        Authority = FirstNonEmpty(t.RulerLocalized, t.AuthorityLocalized)
                    ?? L.T("CatUnknownAuthority");
        Denomination = t.DenominationLocalized ?? "";
        MintAndDate = CoinFormat.MintAndDate(t.Mint, t.DateFrom, t.DateTo);
        // Unlike FirstNonEmpty, ?? skips only null, so an empty primary reference is kept instead
        // of falling through.
        Reference = t.ReferencePrimary ?? t.RicReference ?? "";
        Material = t.MaterialLocalized ?? "";
        // TitleLabel stays empty when the authority is blank and its type is Uncertain.
        TitleLabel = FirstNonEmpty(t.AuthorityLocalized,
            t.AuthorityType != AuthorityType.Uncertain ? CatalogTerms.AuthorityTypeLabel(t.AuthorityType) : null) ?? "";
        _isWanted = wanted;
        // Prefer a user-provided photo over a bundled one.
        ObverseImagePath = userObverse ?? t.Images.FirstOrDefault(i => i.Side == ImageSide.Obverse)?.LocalPath
                           ?? t.Images.FirstOrDefault()?.LocalPath;
        // The reverse has no any-image fallback, so HasReverse is false when no image is tagged
        // Reverse.
        ReverseImagePath = userReverse ?? t.Images.FirstOrDefault(i => i.Side == ImageSide.Reverse)?.LocalPath;
    }

    /// <summary>
    /// Returns the first value that is not null or whitespace, trimmed, or null when every value is
    /// blank, so callers can chain ??.
    /// </summary>
    private static string? FirstNonEmpty(params string?[] values) =>
        values.FirstOrDefault(v => !string.IsNullOrWhiteSpace(v))?.Trim();
}
