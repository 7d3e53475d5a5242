using Shared.Storage.DocumentDb;
using Shared.Storage.Sqlite.Sequences;

namespace Shared.Storage.Sqlite.DocumentDb
{
    public class SqliteDocumentDatabaseProvider
    {
        private readonly ISqliteDatabaseProvider databaseProvider;

        public SqliteDocumentDatabaseProvider(ISqliteDatabaseProvider databaseProvider)
        {
            this.databaseProvider = databaseProvider;
        }

        /// <summary>
        /// The document database of the database that TDatabase stands for; the target has one
        /// SQLite file, so every database shares its Documents table.
        /// </summary>
        public SqlDocumentDatabase GetDatabase<TDatabase>(SqliteSequence sequence)
        {
            return new SqlDocumentDatabase(databaseProvider, sequence);
        }
    }
}
