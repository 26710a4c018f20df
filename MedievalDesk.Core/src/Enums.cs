namespace MedievalDesk.Core;

/// <summary>Collection status — set by the user per coin.</summary>
public enum CoinStatus
{
    /// <summary>
    /// The order of members fixes their numeric values; reordering changes values already
    /// persisted.
    /// </summary>
    Owned,
    Wanted,
    Unidentified,
    ForSale,
    Sold
}

/// <summary>Per-coin confidence in its identification.</summary>
public enum ConfidenceLevel
{
    /// <summary>
    /// Ordered from lowest to highest confidence.
    /// </summary>
    Low,
    Medium,
    High
}

/// <summary>Side of a coin (used for images).</summary>
public enum ImageSide
{
    /// <summary>
    /// Unknown is the default value of the enum.
    /// </summary>
    Unknown,
    Obverse,
    Reverse,
    Edge,
    Other
}

/// <summary>Source/culture of a coin type.</summary>
public enum CoinCulture
{
    /// <summary>
    /// Unknown is the default value, used when no culture is known.
    /// </summary>
    Unknown,
    RomanImperial,
    RomanRepublican,
    Gaulish,
    Greek,
    Byzantine,
    RomanProvincial
}

/// <summary>Medieval-specific period.</summary>
public enum MedievalPeriod
{
    /// <summary>
    /// Unknown comes first so the default value means not set.
    /// </summary>
    Unknown,
    Early,
    High,
    Late
}

/// <summary>Authority behind a coin issue.</summary>
public enum AuthorityType
{
    /// <summary>
    /// Uncertain is the default value when the authority is not known.
    /// </summary>
    Uncertain,
    Royal,
    Imperial,
    Feudal,
    Ecclesiastical,
    Municipal,
    Republic,
    MilitaryOrder,
    CrusaderState,
    TribalOrRegional
}

/// <summary>Editorial maturity of a type entry.</summary>
public enum VerificationStatus
{
    /// <summary>
    /// A new entry defaults to Draft, the first member.
    /// </summary>
    Draft,
    NeedsReview,
    Verified,
    Contested,
    Deprecated
}

/// <summary>Kind of provenance step.</summary>
public enum ProvenanceEventType
{
    /// <summary>
    /// Unknown is the default value when the kind of step is not recorded.
    /// </summary>
    Unknown,
    PrivateCollection,
    Auction,
    Dealer,
    Gift,
    Inheritance,
    Find,
    Acquisition
}
