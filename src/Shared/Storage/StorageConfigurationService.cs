using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared.StartupServices;
using Shared.Storage.Sqlite;

namespace Shared.Storage
{
    /// <summary>
    /// Opens the target database that the connection-string setting names, which creates its file.
    /// Every connection closes with its transaction, so nothing stays open when it is moved.
    /// </summary>
    public class StorageConfigurationService : IStartupService
    {
        private readonly ISqliteDatabaseProvider databaseProvider;

        public StorageConfigurationService(ISqliteDatabaseProvider databaseProvider)
        {
            this.databaseProvider = databaseProvider;
        }

        public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            using (var transaction = await databaseProvider.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
            {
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
