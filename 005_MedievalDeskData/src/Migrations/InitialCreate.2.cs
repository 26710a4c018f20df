using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using MedievalDesk.Data;
#nullable disable

namespace MedievalDesk.Data.Migrations;

[DbContext(typeof(MedievalDeskDbContext))]
[Migration("20260820173958_InitialCreate")]
public partial class InitialCreate : Migration
{
}
