/*
 * Starts a new transaction on the SQLite database; callers commit it and then dispose it.
 */
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases;

namespace Shared.Storage.Sqlite
{
    public interface ISqliteDatabaseProvider
    {
        Task<IDatabaseTransaction> BeginTransactionAsync(CancellationToken cancellationToken);
    }
}
