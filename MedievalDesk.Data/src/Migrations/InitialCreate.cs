/*
 * Builds the initial database schema for a coin catalog and a personal collection. Up creates nine
 * tables and then their indexes, while Down drops those tables again. CoinTypes is the central
 * catalog table: CoinReferences, ExternalIdentifiers, ImageAssets and CollectionCoins all point to
 * it. ProvenanceEvents, ValuationEntries and ImageAssets also hang off CollectionCoins.
 * SourceRecords and Trays have no foreign keys and do not depend on any other table. Up creates
 * each principal table before the tables that reference it, and Down drops the dependent tables
 * before their principals.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using MedievalDesk.Data;

#nullable disable

namespace MedievalDesk.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(MedievalDeskDbContext))]
    [Migration("20260820173958_InitialCreate")]
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Created first because four later tables declare foreign keys to it. Decimal values
            // are stored with the TEXT store type. Precision and scale are set only on the min/max
            // weight and diameter columns; WeightGrams, DiameterMm and TargetPrice carry none.
            // ReplacedById is indexed further down, but no foreign key is declared for it, so the
            // database does not check it against CoinTypes.Id. Enum-like fields such as Culture,
            // AuthorityType and VerificationStatus are non-null integers. Most descriptive text
            // columns are nullable.
            migrationBuilder.CreateTable(
                name: "CoinTypes",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    CatalogCode = table.Column<string>(type: "TEXT", maxLength: 120, nullable: true),
                    ExternalId = table.Column<string>(type: "TEXT", nullable: true),
                    Culture = table.Column<int>(type: "INTEGER", nullable: false),
                    ModernTerritoryCode = table.Column<string>(type: "TEXT", maxLength: 2, nullable: true),
                    HistoricalEntity = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    AuthorityType = table.Column<int>(type: "INTEGER", nullable: false),
                    Authority = table.Column<string>(type: "TEXT", nullable: true),
                    Ruler = table.Column<string>(type: "TEXT", nullable: true),
                    Dynasty = table.Column<string>(type: "TEXT", maxLength: 160, nullable: true),
                    Tribe = table.Column<string>(type: "TEXT", nullable: true),
                    Denomination = table.Column<string>(type: "TEXT", nullable: true),
                    Material = table.Column<string>(type: "TEXT", nullable: true),
                    Mint = table.Column<string>(type: "TEXT", nullable: true),
                    Region = table.Column<string>(type: "TEXT", nullable: true),
                    TypeFormat = table.Column<string>(type: "TEXT", nullable: true),
                    WeightGrams = table.Column<decimal>(type: "TEXT", nullable: true),
                    WeightMinGrams = table.Column<decimal>(type: "TEXT", precision: 10, scale: 3, nullable: true),
                    WeightMaxGrams = table.Column<decimal>(type: "TEXT", precision: 10, scale: 3, nullable: true),
                    DiameterMm = table.Column<decimal>(type: "TEXT", nullable: true),
                    DiameterMinMm = table.Column<decimal>(type: "TEXT", precision: 10, scale: 2, nullable: true),
                    DiameterMaxMm = table.Column<decimal>(type: "TEXT", precision: 10, scale: 2, nullable: true),
                    AxisHours = table.Column<int>(type: "INTEGER", nullable: true),
                    DateFrom = table.Column<int>(type: "INTEGER", nullable: true),
                    DateTo = table.Column<int>(type: "INTEGER", nullable: true),
                    StartYear = table.Column<int>(type: "INTEGER", nullable: true),
                    EndYear = table.Column<int>(type: "INTEGER", nullable: true),
                    ObverseLegend = table.Column<string>(type: "TEXT", nullable: true),
                    ObverseDescription = table.Column<string>(type: "TEXT", nullable: true),
                    ObverseDescriptionEn = table.Column<string>(type: "TEXT", nullable: true),
                    ReverseLegend = table.Column<string>(type: "TEXT", nullable: true),
                    ReverseDescription = table.Column<string>(type: "TEXT", nullable: true),
                    ReverseDescriptionEn = table.Column<string>(type: "TEXT", nullable: true),
                    FrenchDisplayDescription = table.Column<string>(type: "TEXT", nullable: true),
                    ReferencePrimary = table.Column<string>(type: "TEXT", nullable: true),
                    RicReference = table.Column<string>(type: "TEXT", nullable: true),
                    CrawfordReference = table.Column<string>(type: "TEXT", nullable: true),
                    SourceUrl = table.Column<string>(type: "TEXT", nullable: true),
                    Notes = table.Column<string>(type: "TEXT", nullable: true),
                    TargetPrice = table.Column<decimal>(type: "TEXT", nullable: true),
                    VerificationStatus = table.Column<int>(type: "INTEGER", nullable: false),
                    IsDeprecated = table.Column<bool>(type: "INTEGER", nullable: false),
                    ReplacedById = table.Column<Guid>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // The Guid key has no default value in the schema, so every insert must supply
                    // the Id.
                    table.PrimaryKey("PK_CoinTypes", x => x.Id);
                });

            // Only Provider is required. No index or foreign key is declared, so several rows may
            // share the same Provider and ExternalId pair.
            migrationBuilder.CreateTable(
                name: "SourceRecords",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Provider = table.Column<string>(type: "TEXT", nullable: false),
                    ExternalId = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SourceRecords", x => x.Id);
                });

            // Rows and Columns are required integers, but no constraint here keeps them positive.
            // The table links to no other table.
            migrationBuilder.CreateTable(
                name: "Trays",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Rows = table.Column<int>(type: "INTEGER", nullable: false),
                    Columns = table.Column<int>(type: "INTEGER", nullable: false),
                    Location = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Trays", x => x.Id);
                });

            // Must come after CoinTypes because its foreign key names that table as principal.
            // CoinTypeId is non-null, so every reference belongs to exactly one coin type.
            migrationBuilder.CreateTable(
                name: "CoinReferences",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    CoinTypeId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Catalogue = table.Column<string>(type: "TEXT", nullable: false),
                    Reference = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CoinReferences", x => x.Id);
                    // Cascade means that deleting a coin type also deletes all of its catalogue
                    // references.
                    table.ForeignKey(
                        name: "FK_CoinReferences_CoinTypes_CoinTypeId",
                        column: x => x.CoinTypeId,
                        principalTable: "CoinTypes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // CoinTypeId is nullable, so a collection coin can exist without a catalog type.
            // Authority, Denomination and Material are stored on the coin itself as well, so those
            // values stay available when the link is empty.
            migrationBuilder.CreateTable(
                name: "CollectionCoins",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    CoinTypeId = table.Column<Guid>(type: "TEXT", nullable: true),
                    InventoryNumber = table.Column<string>(type: "TEXT", nullable: true),
                    Authority = table.Column<string>(type: "TEXT", nullable: true),
                    Denomination = table.Column<string>(type: "TEXT", nullable: true),
                    Material = table.Column<string>(type: "TEXT", nullable: true),
                    PurchaseDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    PurchasePrice = table.Column<decimal>(type: "TEXT", nullable: true),
                    EstimatedValue = table.Column<decimal>(type: "TEXT", nullable: true),
                    Status = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CollectionCoins", x => x.Id);
                    // SetNull keeps the collection coin when its coin type is deleted and only
                    // clears CoinTypeId. This works only because that column is nullable; a
                    // non-null column would make the delete fail instead.
                    table.ForeignKey(
                        name: "FK_CollectionCoins_CoinTypes_CoinTypeId",
                        column: x => x.CoinTypeId,
                        principalTable: "CoinTypes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                });

            // Scheme and Value are both required. No unique index covers them, so the same
            // identifier can be recorded twice for one coin type.
            migrationBuilder.CreateTable(
                name: "ExternalIdentifiers",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    CoinTypeId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Scheme = table.Column<string>(type: "TEXT", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ExternalIdentifiers", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ExternalIdentifiers_CoinTypes_CoinTypeId",
                        column: x => x.CoinTypeId,
                        principalTable: "CoinTypes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Created after both CoinTypes and CollectionCoins because it references each of them.
            // Both foreign keys are nullable, and nothing here requires either one to be set. An
            // image may therefore belong to a type, to a coin, to both, or to neither. LocalPath
            // is the only required text column.
            migrationBuilder.CreateTable(
                name: "ImageAssets",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    CoinTypeId = table.Column<Guid>(type: "TEXT", nullable: true),
                    CollectionCoinId = table.Column<Guid>(type: "TEXT", nullable: true),
                    Side = table.Column<int>(type: "INTEGER", nullable: false),
                    LocalPath = table.Column<string>(type: "TEXT", nullable: false),
                    IsUserOwned = table.Column<bool>(type: "INTEGER", nullable: false),
                    Sha256 = table.Column<string>(type: "TEXT", nullable: true),
                    PerceptualHash = table.Column<string>(type: "TEXT", maxLength: 80, nullable: true),
                    RightsStatus = table.Column<string>(type: "TEXT", maxLength: 80, nullable: true),
                    LicenseName = table.Column<string>(type: "TEXT", maxLength: 120, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ImageAssets", x => x.Id);
                    // Deleting a coin type removes the images attached to it directly. Images
                    // attached only through a collection coin survive, because that coin's
                    // CoinTypeId is set to null rather than the coin being deleted.
                    table.ForeignKey(
                        name: "FK_ImageAssets_CoinTypes_CoinTypeId",
                        column: x => x.CoinTypeId,
                        principalTable: "CoinTypes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a collection coin removes its images. An image linked to both a
                    // type and a coin is removed when either parent is deleted.
                    table.ForeignKey(
                        name: "FK_ImageAssets_CollectionCoins_CollectionCoinId",
                        column: x => x.CollectionCoinId,
                        principalTable: "CollectionCoins",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // SortOrder is a plain required integer. No unique index covers CollectionCoinId with
            // SortOrder, so two events of one coin can share a position and their relative order
            // is then not fixed by the schema.
            migrationBuilder.CreateTable(
                name: "ProvenanceEvents",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    CollectionCoinId = table.Column<Guid>(type: "TEXT", nullable: false),
                    SortOrder = table.Column<int>(type: "INTEGER", nullable: false),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProvenanceEvents", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ProvenanceEvents_CollectionCoins_CollectionCoinId",
                        column: x => x.CollectionCoinId,
                        principalTable: "CollectionCoins",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Date and Value are both required, so a valuation entry cannot be stored without an
            // amount or a date. Several entries may exist per coin, for example one per appraisal.
            migrationBuilder.CreateTable(
                name: "ValuationEntries",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    CollectionCoinId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Value = table.Column<decimal>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ValuationEntries", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ValuationEntries_CollectionCoins_CollectionCoinId",
                        column: x => x.CollectionCoinId,
                        principalTable: "CollectionCoins",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Indexes on foreign key columns speed up loading the children of one parent and
            // finding the rows touched by a cascade delete.
            migrationBuilder.CreateIndex(
                name: "IX_CoinReferences_CoinTypeId",
                table: "CoinReferences",
                column: "CoinTypeId");

            migrationBuilder.CreateIndex(
                name: "IX_CoinTypes_AuthorityType",
                table: "CoinTypes",
                column: "AuthorityType");

            // Unique, so two coin types can never share the same non-null CatalogCode. Because the
            // column is nullable, whether several rows may leave it empty depends on how the
            // database treats NULLs in a unique index.
            migrationBuilder.CreateIndex(
                name: "IX_CoinTypes_CatalogCode",
                table: "CoinTypes",
                column: "CatalogCode",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_CoinTypes_Dynasty",
                table: "CoinTypes",
                column: "Dynasty");

            migrationBuilder.CreateIndex(
                name: "IX_CoinTypes_HistoricalEntity",
                table: "CoinTypes",
                column: "HistoricalEntity");

            migrationBuilder.CreateIndex(
                name: "IX_CoinTypes_IsDeprecated",
                table: "CoinTypes",
                column: "IsDeprecated");

            migrationBuilder.CreateIndex(
                name: "IX_CoinTypes_ModernTerritoryCode",
                table: "CoinTypes",
                column: "ModernTerritoryCode");

            // Speeds up finding the coin types that name a given row as their replacement.
            migrationBuilder.CreateIndex(
                name: "IX_CoinTypes_ReplacedById",
                table: "CoinTypes",
                column: "ReplacedById");

            // The composite index has StartYear as its leading column. It can therefore serve
            // filters on StartYear alone or on both years, for example StartYear <= 1200 AND
            // EndYear >= 1100 scanning the StartYear range first. It does not help a filter on
            // EndYear alone. DateFrom and DateTo are not indexed.
            migrationBuilder.CreateIndex(
                name: "IX_CoinTypes_StartYear_EndYear",
                table: "CoinTypes",
                columns: new[] { "StartYear", "EndYear" });

            migrationBuilder.CreateIndex(
                name: "IX_CoinTypes_VerificationStatus",
                table: "CoinTypes",
                column: "VerificationStatus");

            // Makes the SetNull step cheap when a coin type is deleted, since the matching
            // collection coins are found by this column.
            migrationBuilder.CreateIndex(
                name: "IX_CollectionCoins_CoinTypeId",
                table: "CollectionCoins",
                column: "CoinTypeId");

            migrationBuilder.CreateIndex(
                name: "IX_ExternalIdentifiers_CoinTypeId",
                table: "ExternalIdentifiers",
                column: "CoinTypeId");

            migrationBuilder.CreateIndex(
                name: "IX_ImageAssets_CoinTypeId",
                table: "ImageAssets",
                column: "CoinTypeId");

            migrationBuilder.CreateIndex(
                name: "IX_ImageAssets_CollectionCoinId",
                table: "ImageAssets",
                column: "CollectionCoinId");

            // Non-unique, so several images may carry the same perceptual hash; the index only
            // makes lookups by that hash fast.
            migrationBuilder.CreateIndex(
                name: "IX_ImageAssets_PerceptualHash",
                table: "ImageAssets",
                column: "PerceptualHash");

            // Also non-unique: identical files stored twice keep separate rows with the same
            // Sha256.
            migrationBuilder.CreateIndex(
                name: "IX_ImageAssets_Sha256",
                table: "ImageAssets",
                column: "Sha256");

            // Supports loading a coin's provenance events before they are ordered by SortOrder.
            migrationBuilder.CreateIndex(
                name: "IX_ProvenanceEvents_CollectionCoinId",
                table: "ProvenanceEvents",
                column: "CollectionCoinId");

            migrationBuilder.CreateIndex(
                name: "IX_ValuationEntries_CollectionCoinId",
                table: "ValuationEntries",
                column: "CollectionCoinId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dependent tables are dropped first, so no table is dropped while another still has a
            // foreign key pointing at it. Each table's indexes go with the table itself.
            migrationBuilder.DropTable(
                name: "CoinReferences");

            migrationBuilder.DropTable(
                name: "ExternalIdentifiers");

            migrationBuilder.DropTable(
                name: "ImageAssets");

            migrationBuilder.DropTable(
                name: "ProvenanceEvents");

            // SourceRecords has no relationships, so its place in this sequence does not matter.
            migrationBuilder.DropTable(
                name: "SourceRecords");

            migrationBuilder.DropTable(
                name: "ValuationEntries");

            // Dropped only after ImageAssets, ProvenanceEvents and ValuationEntries, which
            // reference it, and before CoinTypes, which it references.
            migrationBuilder.DropTable(
                name: "CollectionCoins");

            // Last of the linked tables, since CoinReferences, ExternalIdentifiers, ImageAssets
            // and CollectionCoins all pointed at it and are already gone.
            migrationBuilder.DropTable(
                name: "CoinTypes");

            // Trays is independent of every other table, so dropping it last is not required by
            // any constraint.
            migrationBuilder.DropTable(
                name: "Trays");
        }
    }
}
