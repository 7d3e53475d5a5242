/*
 * Runs as a start-up step that creates the Documents, DocumentIndexes and Sequences tables in one
 * transaction, then reports Started so the controller goes on to the next step. If the script
 * throws, the transaction is disposed without a commit and no table remains. The exception then
 * leaves StartAsync rather than a Failed result. Stopping has nothing to undo.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared.StartupServices;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Initialization;
using Shared.Storage.Sqlite;

namespace Shared.Storage.DatabaseInitialization
{
    /// <summary>
    /// Gives the new target database its schema, all or nothing.
    /// </summary>
    public class DatabaseInitializationService : IStartupService
    {
        private readonly ISqliteDatabaseProvider databaseProvider;

        public DatabaseInitializationService(ISqliteDatabaseProvider databaseProvider)
        {
            this.databaseProvider = databaseProvider;
        }

        public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            using (var transaction = await databaseProvider.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
            {
                await transaction.ExecuteNonQueryAsync(TargetSchema.Sql, Enumerable.Empty<DbQueryParameter>(), cancellationToken).ConfigureAwait(false);
                transaction.Commit();
            }
            return StartupServiceStartResult.Started;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }
    }
}
