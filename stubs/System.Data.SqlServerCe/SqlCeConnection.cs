// Stand-in for SQL Server Compact's ADO.NET provider (System.Data.SqlServerCe), which no registry
// serves: the connection hands all work on to SQLite (Mono.Data.Sqlite), so the source database
// here is an SQLite file with the tables and columns the migrator's readers query.
namespace System.Data.SqlServerCe
{
}
