using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core
{
    /// <summary>
    /// Takes the source database's identity over into the target: its id becomes the target's
    /// environment document, written in the caller's transaction.
    /// </summary>
    public class DatabaseImporter
    {
        private readonly TargetCoreDatabase targetCoreDatabase;

        public DatabaseImporter(TargetCoreDatabase targetCoreDatabase)
        {
            this.targetCoreDatabase = targetCoreDatabase;
        }

        public Task ImportAsync(IDatabaseTransaction transaction, string databaseId, CancellationToken cancellationToken)
        {
            return targetCoreDatabase.CreateEnvironmentDocumentAsync(transaction, databaseId, cancellationToken);
        }
    }
}
