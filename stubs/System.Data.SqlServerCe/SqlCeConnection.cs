// Stand-in for SQL Server Compact's ADO.NET provider (System.Data.SqlServerCe), which no registry
// serves: the connection hands all work on to SQLite (Mono.Data.Sqlite), so the source database
// here is an SQLite file with the tables and columns the migrator's readers query.
// Only "Data Source" is taken from a SQL Server Compact connection string; "Encrypt Database" and
// "Password" are ignored, as the SQLite file is neither encrypted nor password protected.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : IDisposable
    {
        private readonly SqliteConnection connection;

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
            var source = new DbConnectionStringBuilder { ConnectionString = connectionString };
            var target = new SqliteConnectionStringBuilder
            {
                DataSource = (string)source["Data Source"],
                FailIfMissing = true
            };
            connection = new SqliteConnection(target.ToString());
        }

        public string ConnectionString { get; }

        public void Open()
        {
            connection.Open();
        }

        public DbCommand CreateCommand()
        {
            return connection.CreateCommand();
        }

        public void Dispose()
        {
            connection.Dispose();
        }
    }
}
