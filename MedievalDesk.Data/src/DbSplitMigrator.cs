using Microsoft.Data.Sqlite;

namespace MedievalDesk.Data;

/// <summary>
/// Jednorázové rozdělení jedné DB na katalogovou a uživatelskou.
/// Pokud už některá z nových DB existuje, nic se neděje.
/// </summary>
public static class DbSplitMigrator
{
    public static void SplitIfNeeded(string oldDbPath, string catalogDbPath, string userDbPath)
    {
        // Either new file existing means the split already ran; returning here keeps a later run
        // from overwriting catalogue or user data.
        if (File.Exists(catalogDbPath) || File.Exists(userDbPath)) return;
        if (!File.Exists(oldDbPath)) return;

        // Katalog = typová + obrazová data. Obrázky kolekce jsou v ImageAssets
        // taky, ale patří uživateli, ne katalogu -> odstranit je z katalogové kopie.
        Copy(oldDbPath, catalogDbPath);
        WithConnection(catalogDbPath, cn =>
        {
            // Foreign keys are switched off so deleting rows and dropping tables in any order
            // cannot fail on references to removed data.
            Exec(cn, "PRAGMA foreign_keys=OFF;");
            // Keeps only type images in the catalogue copy; collection images go to the user copy.
            Exec(cn, "DELETE FROM ImageAssets WHERE CollectionCoinId IS NOT NULL;");
            foreach (var t in new[] { "ProvenanceEvents", "ValuationEntries", "CollectionCoins", "Trays" })
                Exec(cn, $"DROP TABLE IF EXISTS \"{t}\";");
            // ImageAssets still has its foreign key to the dropped CollectionCoins, and SQLite
            // refuses writes to ImageAssets while it does; the table is rebuilt without that key.
            Exec(cn, """
                CREATE TABLE "ImageAssets_new" ("Id" TEXT NOT NULL CONSTRAINT "PK_ImageAssets" PRIMARY KEY, "CoinTypeId" TEXT NULL, "CollectionCoinId" TEXT NULL,
                    "Side" INTEGER NOT NULL, "LocalPath" TEXT NOT NULL, "IsUserOwned" INTEGER NOT NULL, "Sha256" TEXT NULL, "PerceptualHash" TEXT NULL,
                    "RightsStatus" TEXT NULL, "LicenseName" TEXT NULL,
                    CONSTRAINT "FK_ImageAssets_CoinTypes_CoinTypeId" FOREIGN KEY ("CoinTypeId") REFERENCES "CoinTypes" ("Id") ON DELETE CASCADE);
                INSERT INTO "ImageAssets_new" SELECT * FROM "ImageAssets";
                DROP TABLE "ImageAssets";
                ALTER TABLE "ImageAssets_new" RENAME TO "ImageAssets";
                CREATE INDEX "IX_ImageAssets_CoinTypeId" ON "ImageAssets" ("CoinTypeId");
                CREATE INDEX "IX_ImageAssets_PerceptualHash" ON "ImageAssets" ("PerceptualHash");
                CREATE INDEX "IX_ImageAssets_Sha256" ON "ImageAssets" ("Sha256");
                """);
            // VACUUM reclaims the space freed by the deletes and drops, so each copy holds only
            // its own data.
            Exec(cn, "VACUUM;");
        });

        // Uživatelská = vlastní data (mince, obrázky) + seznam přání;
        // typová data zůstávají jen v katalogu.
        Copy(oldDbPath, userDbPath);
        WithConnection(userDbPath, cn =>
        {
            Exec(cn, "PRAGMA foreign_keys=OFF;");
            // Mirror of the catalogue step: the user copy keeps only images tied to collection
            // coins.
            Exec(cn, "DELETE FROM ImageAssets WHERE CoinTypeId IS NOT NULL;");
            // Triggery nad CoinTypes (FTS) mažeme dřív než samotné tabulky.
            foreach (var trg in new[] { "CoinTypes_ai", "CoinTypes_ad", "CoinTypes_au" })
                Exec(cn, $"DROP TRIGGER IF EXISTS {trg};");
            // Triggers are dropped first because they reference CoinTypes; dropping the table
            // under them would leave broken triggers.
            Exec(cn, "DROP TABLE IF EXISTS CoinTypeSearch;");
            foreach (var t in new[] { "CoinReferences", "ExternalIdentifiers", "SourceRecords", "CoinTypes" })
                Exec(cn, $"DROP TABLE IF EXISTS \"{t}\";");
            Exec(cn, "CREATE TABLE IF NOT EXISTS \"Wishlist\" (\"Id\" TEXT NOT NULL CONSTRAINT \"PK_Wishlist\" PRIMARY KEY, \"CoinTypeId\" TEXT NOT NULL, \"Notes\" TEXT NULL, \"TargetPrice\" TEXT NULL, \"Priority\" INTEGER NULL, \"AddedAt\" TEXT NOT NULL);");
            // The unique index allows each coin type at most once on the wish list.
            Exec(cn, "CREATE UNIQUE INDEX IF NOT EXISTS \"IX_Wishlist_CoinTypeId\" ON \"Wishlist\" (\"CoinTypeId\");");
            Exec(cn, "VACUUM;");
        });

        // Pooled connections still hold the file open, which would make the move below fail.
        SqliteConnection.ClearAllPools();
        // Stará DB už nepotřebujeme; necháme záložní kopii.
        try { File.Move(oldDbPath, oldDbPath + ".pre-split.bak", overwrite: true); }
        catch { /* ignore */ }
    }

    private static void Copy(string src, string dst)
    {
        // Truncating the WAL first writes pending changes into the main file, so the plain file
        // copy includes them.
        WithConnection(src, cn => Exec(cn, "PRAGMA wal_checkpoint(TRUNCATE);"));
        File.Copy(src, dst, overwrite: true);
    }

    private static void WithConnection(string dbPath, Action<SqliteConnection> action)
    {
        using var cn = new SqliteConnection($"Data Source={dbPath}");
        cn.Open();
        action(cn);
    }

    private static void Exec(SqliteConnection cn, string sql)
    {
        using var cmd = cn.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }
}
