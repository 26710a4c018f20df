using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace MedievalDesk.Data.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reordering these drops can fail under SQLite foreign-key enforcement if a referenced
            // table goes first.
            migrationBuilder.DropTable(
                name: "CoinReferences");

            migrationBuilder.DropTable(
                name: "ExternalIdentifiers");

            migrationBuilder.DropTable(
                name: "ImageAssets");

            migrationBuilder.DropTable(
                name: "ProvenanceEvents");

            migrationBuilder.DropTable(
                name: "SourceRecords");

            migrationBuilder.DropTable(
                name: "ValuationEntries");

            // CollectionCoins, CoinTypes and Trays are dropped only after the six tables above, so
            // any table holding a foreign key to them is already gone.
            migrationBuilder.DropTable(
                name: "CollectionCoins");

            migrationBuilder.DropTable(
                name: "CoinTypes");

            migrationBuilder.DropTable(
                name: "Trays");
        }
    }
}
