using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace MedievalDesk.Data;

/// <summary>
/// Used only by <c>dotnet ef migrations</c>/<c>dotnet ef database</c>.
/// Points at a throwaway SQLite file; only its model shape matters here.
/// </summary>
public class DesignTimeDbContextFactory : IDesignTimeDbContextFactory<MedievalDeskDbContext>
{
    /// <summary>
    /// The file name is relative, so it is created in the working directory of the ef tool.
    /// </summary>
    public MedievalDeskDbContext CreateDbContext(string[] args)
    {
        var options = new DbContextOptionsBuilder<MedievalDeskDbContext>()
            .UseSqlite("Data Source=medievaldesk-designtime.db")
            .Options;
        return new MedievalDeskDbContext(options);
    }
}
