using Mono.Data.Sqlite;

namespace Shared.Storage.Sqlite
{
    public class SqliteConnectionStringFactory : ISqliteConnectionStringFactory
    {
        /// <summary>
        /// The password is not used: the system SQLite library has no encryption.
        /// </summary>
        public string Create(string path, string password, bool createIfMissing)
        {
            return new SqliteConnectionStringBuilder { DataSource = path, FailIfMissing = !createIfMissing }.ConnectionString;
        }
    }
}
