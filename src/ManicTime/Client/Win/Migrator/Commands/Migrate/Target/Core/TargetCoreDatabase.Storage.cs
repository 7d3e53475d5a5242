/*
 * Sets up the target's change-log storage. The constructor registers ChangeLogDto with the
 * document database, keyed by its Key. CreateChangeLogAsync makes a change log's SQL tables and
 * then its document in the caller's transaction, and returns the result as a SqlChangeLog.
 */
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Databases.Sql.Timelines.Dto;
using Shared.Storage.DocumentDb;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core
{
    public partial class TargetCoreDatabase
    {
        public TargetCoreDatabase(SqlDocumentDatabase documentDatabase, ISqlTimelineDatabaseProvider sqlTimelineDatabaseProvider)
        {
            this.documentDatabase = documentDatabase;
            this.sqlTimelineDatabaseProvider = sqlTimelineDatabaseProvider;
            // This runs in the constructor so the keying is in place before CreateChangeLogAsync
            // stores any ChangeLogDto.
            documentDatabase.Configure(DocumentConfiguration.Create<ChangeLogDto>().KeyBy(changeLog => changeLog.Key));
        }

        /// <summary>
        /// Creates the change log's tables and its document, with no documents written yet.
        /// </summary>
        public async Task<SqlChangeLog> CreateChangeLogAsync(IDatabaseTransaction transaction, string changeLogKey, CancellationToken cancellationToken)
        {
            // The tables and the document both take changeLogKey, which is what ties them
            // together.
            await sqlTimelineDatabaseProvider.CreateTablesAsync(transaction, changeLogKey, cancellationToken).ConfigureAwait(false);
            var changeLog = await documentDatabase.CreateAsync(transaction, new ChangeLogDto { Key = changeLogKey }, cancellationToken).ConfigureAwait(false);
            return changeLog.ToSqlChangeLog();
        }
    }
}
