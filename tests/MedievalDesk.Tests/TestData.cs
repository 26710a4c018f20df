/*
 * Gives every test its own temp folder and opens SQLite contexts on named files inside it,
 * deleting everything on dispose. The assembly attribute turns off parallel test runs for the
 * whole test project.
 */
using MedievalDesk.Data;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MedievalDesk.Tests;

/// <summary>
/// A temp folder with SQLite files, removed afterwards.
/// </summary>
public sealed class TestData : IDisposable
{
    public string Dir { get; } = Directory.CreateTempSubdirectory("medievaldesk-").FullName;

    public string PathOf(string name) => System.IO.Path.Combine(Dir, name);

    public CatalogDbContext Catalog(string name = "catalog.db")
        => new(new DbContextOptionsBuilder<CatalogDbContext>().UseSqlite($"Data Source={PathOf(name)}").Options);

    public UserDbContext User(string name = "user.db")
        => new(new DbContextOptionsBuilder<UserDbContext>().UseSqlite($"Data Source={PathOf(name)};Foreign Keys=False").Options);

    public MedievalDeskDbContext PreSplit(string name = "medievaldesk.db")
        => new(new DbContextOptionsBuilder<MedievalDeskDbContext>().UseSqlite($"Data Source={PathOf(name)}").Options);

    /// <summary>
    /// Waits for work a view model started on its own.
    /// </summary>
    public static async Task Until(Func<bool> done)
    {
        // Polls up to 200 times at 25 ms, about five seconds, then asserts once more so a timeout
        // fails the test.
        for (var i = 0; i < 200 && !done(); i++) await Task.Delay(25);
        Assert.True(done());
    }

    public void Dispose()
    {
        // Pooled connections keep the files open, so they are cleared first to let the folder be
        // deleted.
        SqliteConnection.ClearAllPools();
        Directory.Delete(Dir, recursive: true);
    }
}
