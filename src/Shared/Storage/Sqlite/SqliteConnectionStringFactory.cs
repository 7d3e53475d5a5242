using Mono.Data.Sqlite;

namespace Shared.Storage.Sqlite
{
    public class SqliteConnectionStringFactory : ISqliteConnectionStringFactory
    {
        /// <summary>
        /// An empty password adds none, as the system SQLite library has no encryption.
        /// </summary>
        public string Create(string path, string password, bool createIfMissing)
        {
            var builder = new SqliteConnectionStringBuilder { DataSource = path, FailIfMissing = !createIfMissing };
            if (!string.IsNullOrEmpty(password))
            {
                builder.Password = password;
            }
            return builder.ConnectionString;
        }
    }
}
