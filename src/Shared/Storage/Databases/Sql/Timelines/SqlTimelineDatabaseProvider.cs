/*
 * Creates the two tables a change log needs, inside the caller's transaction: a content table of
 * BLOB rows keyed by Id, and a change table keyed by Sequence whose rows point at content through
 * ContentId.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.Storage.Databases.Sql.Timelines
{
    public class SqlTimelineDatabaseProvider : ISqlTimelineDatabaseProvider
    {
        public string SelectTable(string changeLogKey)
        {
            return SqlTimelineDatabase.GetContentTableName(changeLogKey);
        }

        public Task CreateTablesAsync(IDatabaseTransaction transaction, string changeLogKey, CancellationToken cancellationToken)
        {
            // Both statements go in one command text. The table names come from
            // SqlTimelineDatabase, so SelectTable and table creation agree on the content table.
            var sql = $@"CREATE TABLE {SelectTable(changeLogKey)} (Id INTEGER PRIMARY KEY, Content BLOB NOT NULL);
CREATE TABLE {SqlTimelineDatabase.GetChangeTableName(changeLogKey)} (""Sequence"" INTEGER PRIMARY KEY, [Type] INTEGER NOT NULL, [State] INTEGER NOT NULL, ContentId INTEGER NOT NULL);";
            return transaction.ExecuteNonQueryAsync(sql, Enumerable.Empty<DbQueryParameter>(), cancellationToken);
        }
    }
}
