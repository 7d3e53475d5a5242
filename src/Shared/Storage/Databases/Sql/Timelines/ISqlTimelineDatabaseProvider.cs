using System.Threading;
using System.Threading.Tasks;

namespace Shared.Storage.Databases.Sql.Timelines
{
    public interface ISqlTimelineDatabaseProvider
    {
        /// <summary>
        /// The table that holds the change log's contents, as (Id, Content) rows.
        /// </summary>
        string SelectTable(string changeLogKey);

        Task CreateTablesAsync(IDatabaseTransaction transaction, string changeLogKey, CancellationToken cancellationToken);
    }
}
