/*
 * Reads migration source records stored as JSON text in the data column of four tables and turns
 * each row into a typed object with Newtonsoft.Json. Every method is a lazy iterator, so
 * OpenConnection runs only when enumeration starts and each call gets its own connection. That
 * connection is disposed when the loop ends or the enumerator is disposed early. Rows are
 * deserialized one at a time as the caller pulls them.
 */
using System.Collections.Generic;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Server;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using Newtonsoft.Json;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        public IEnumerable<SourceTagShortcut> ReadTagShortcuts(CancellationToken cancellationToken)
        {
            using (var connection = OpenConnection(cancellationToken))
            {
                // Only shortcuts whose folder_id is NULL are returned. Both LEFT JOIN subqueries
                // keep every tag_shortcuts row, so the IN clause removes no further rows. Results
                // come in row_version order.
                var sql = "SELECT data FROM tag_shortcuts WHERE folder_id IS NULL AND row_version IN (SELECT tag_shortcuts.row_version FROM tag_shortcuts LEFT JOIN folders ON tag_shortcuts.folder_id=folders.id AND tag_shortcuts.folder_row_version=folders.row_version UNION SELECT tag_shortcuts.row_version FROM tag_shortcuts LEFT JOIN folders ON tag_shortcuts.folder_id=folders.id AND tag_shortcuts.folder_row_version=folders.row_version) ORDER BY row_version;";
                foreach (var row in connection.ExecuteEnumerable(sql))
                {
                    // The single selected column holds the JSON text, and it is cast to string
                    // before deserializing.
                    yield return JsonConvert.DeserializeObject<SourceTagShortcut>((string)row[0]);
                }
            }
        }

        public IEnumerable<SourceTagSourceInstanceDocument> ReadTagSourceInstances(CancellationToken cancellationToken)
        {
            using (var connection = OpenConnection(cancellationToken))
            {
                // Instances are returned in ascending last_sync_server_time order.
                var sql = "SELECT data FROM tag_source_instances ORDER BY last_sync_server_time;";
                foreach (var row in connection.ExecuteEnumerable(sql))
                {
                    yield return JsonConvert.DeserializeObject<SourceTagSourceInstanceDocument>((string)row[0]);
                }
            }
        }

        public IEnumerable<SourceTagSourceInstanceCacheDocument> ReadTagSourceInstanceCaches(
            CancellationToken cancellationToken)
        {
            using (var connection = OpenConnection(cancellationToken))
            {
                // There is no ORDER BY here, so callers should not rely on the order of the cache
                // rows.
                var sql = "SELECT data FROM tag_source_instance_caches;";
                foreach (var row in connection.ExecuteEnumerable(sql))
                {
                    yield return JsonConvert.DeserializeObject<SourceTagSourceInstanceCacheDocument>((string)row[0]);
                }
            }
        }

        public IEnumerable<SourceServer> ReadServers(CancellationToken cancellationToken)
        {
            using (var connection = OpenConnection(cancellationToken))
            {
                // Server rows also come back in whatever order the database returns them.
                var sql = "SELECT data FROM servers;";
                foreach (var row in connection.ExecuteEnumerable(sql))
                {
                    yield return JsonConvert.DeserializeObject<SourceServer>((string)row[0]);
                }
            }
        }
    }
}
