using System.Threading;
using System.Threading.Tasks;
using Mono.Data.Sqlite;
using Oblatix.ManicTime.Shared.AppSettings;
using Shared.Storage.Databases;

namespace Shared.Storage.Sqlite
{
    /// <summary>
    /// Opens the target database named by the connection-string setting, one connection per
    /// transaction. The setting is read when a transaction begins, as it is written during start-up.
    /// </summary>
    public class SqliteDatabaseProvider : ISqliteDatabaseProvider
    {
        private readonly GlobalAppSettings appSettings;

        public SqliteDatabaseProvider(GlobalAppSettings appSettings)
        {
            this.appSettings = appSettings;
        }

        public Task<IDatabaseTransaction> BeginTransactionAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var connection = new SqliteConnection(appSettings.GetCurrent().GetValue(As.ConnectionString).ToString());
            connection.Open();
            return Task.FromResult<IDatabaseTransaction>(new SqliteDatabaseTransaction(connection));
        }
    }
}
