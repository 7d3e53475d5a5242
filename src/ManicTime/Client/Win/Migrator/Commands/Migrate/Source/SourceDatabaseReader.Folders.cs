/*
 * Streams folder records from the source database, either the children of one parent id or a
 * chosen set of ids. Both methods are lazy iterators, so the scope and connection open only when
 * enumeration starts and close when it ends or is disposed. Each row's four columns map by
 * position to a SourceFolder.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using System.Threading;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        public IEnumerable<SourceFolder> GetFolders(CancellationToken cancellation, int parentId)
        {
            using (DisposableFactory.Create(StringResourceLoader.LookupString(9443), null))
            using (var connection = CreateConnection(cancellation))
            {
                // Checked before the query and before each row, so cancelling stops the stream
                // between rows with OperationCanceledException.
                cancellation.ThrowIfCancellationRequested();

                // parentId fills the first format placeholder of the looked-up query text.
                var sql = string.Format(StringResourceLoader.LookupString(10045), parentId);

                foreach (var row in connection.QueryReader(sql))
                {
                    cancellation.ThrowIfCancellationRequested();

                    yield return new SourceFolder(
                        Convert.ToInt32(row[0]),
                        Convert.ToString(row[1], null),
                        Convert.ToInt32(row[2]),
                        Convert.ToString(row[3], null));
                }
            }
        }

        public IEnumerable<SourceFolder> GetFoldersByIds(CancellationToken cancellation, int[] folderIds)
        {
            using (DisposableFactory.Create(StringResourceLoader.LookupString(9443), null))
            using (var connection = CreateConnection(cancellation))
            {
                cancellation.ThrowIfCancellationRequested();

                // Ids are joined with a looked-up separator between a looked-up prefix and suffix:
                // ids {3, 7} give "3", separator, "7". An empty array leaves nothing between them.
                var sql = StringResourceLoader.LookupString(9437)
                          + string.Join(StringResourceLoader.LookupString(13246), folderIds)
                          + StringResourceLoader.LookupString(9344);

                foreach (var row in connection.QueryReader(sql))
                {
                    cancellation.ThrowIfCancellationRequested();

                    yield return new SourceFolder(
                        Convert.ToInt32(row[0]),
                        Convert.ToString(row[1], null),
                        Convert.ToInt32(row[2]),
                        Convert.ToString(row[3], null));
                }
            }
        }
    }
}
