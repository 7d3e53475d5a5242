/*
 * Writes migrated data into a target database. Change logs, environment documents and
 * view-timeline documents go through the document database. Content rows, change rows and sequence
 * values go through table inserts and SQL on the same transaction. Every method runs on the
 * caller's IDatabaseTransaction, so the caller decides when all these writes commit together. The
 * content-row and change-row methods both take a change-log key and a content id, which tie each
 * change row to its content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Shared.Storage.Databases.Sqlite.Core;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Databases.Sql.Timelines.Dto;
using Shared.Storage.DocumentDb;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core
{
    public partial class TargetCoreDatabase
    {
        /// <summary>
        /// Document store that holds change logs, environment pairs and view timelines.
        /// </summary>
        private readonly SqlDocumentDatabase documentDatabase;
        /// <summary>
        /// Resolves a change-log key to the table that receives content rows.
        /// </summary>
        private readonly ISqlTimelineDatabaseProvider sqlTimelineDatabaseProvider;

        public async Task<SqlChangeLog> GetChangeLogAsync(IDatabaseTransaction transaction, string changeLogKey, CancellationToken cancellationToken)
        {
            using (var scope = DisposableFactory.TraceTask("", null))
            {
                // Looks the change log up by its single key. SingleOrDefault throws if several
                // documents match, and yields null when none does, which is still passed on to
                // ToSqlChangeLog.
                return (await documentDatabase.GetAsync<ChangeLogDto>(transaction, DocumentQuery.All.WithKeys(changeLogKey), cancellationToken).ConfigureAwait(false)).SingleOrDefault().ToSqlChangeLog();
            }
        }

        public async Task<SqlChangeLog> UpdateChangeLogAsync(IDatabaseTransaction transaction, SqlChangeLog changeLog, CancellationToken cancellationToken)
        {
            using (var scope = DisposableFactory.TraceTask("", null))
            {
                // The change log is wrapped in a new DTO for the update, and the stored result is
                // converted back, so the caller gets the values as the database returned them.
                var updatedChangeLog = await documentDatabase.UpdateAsync(transaction, new ChangeLogDto(changeLog), cancellationToken).ConfigureAwait(false);
                return updatedChangeLog.ToSqlChangeLog();
            }
        }

        public Task CreateEnvironmentDocumentAsync(IDatabaseTransaction transaction, string environmentId, CancellationToken cancellationToken)
        {
            using (var scope = DisposableFactory.TraceTask("", null))
            {
                // The environment id is stored as the first value of a text pair. The create task
                // is returned without awaiting, so the trace scope is disposed as soon as the call
                // returns.
                return documentDatabase.CreateAsync(
                    transaction,
                    new TextPair {FirstValue = environmentId},
                    cancellationToken
                );
            }
        }

        public Task<ViewTimeline> CreateViewTimelineAsync(IDatabaseTransaction transaction, SourceTimeline sourceTimeline, string timelineKey, MigrationInfo migrationInfo, CancellationToken cancellationToken)
        {
            string viewTimelineKey, schemaName, sourceAddress;
            Dictionary<string, object> privateProperties;

            // UpdateViewTimeline supplies the key, address, schema and properties. When it returns
            // false, nothing is written and the task completes with null, so callers must handle a
            // null timeline.
            if (!UpdateViewTimeline(sourceTimeline, timelineKey, migrationInfo, out viewTimelineKey, out sourceAddress, out schemaName, out privateProperties))
            {
                return Task.FromResult<ViewTimeline>(null);
            }

            using (var scope = DisposableFactory.TraceTask("", null))
            {
                var viewTimeline = new ViewTimeline
                {
                    TimelineId = sourceTimeline.TimelineId,
                    TimelineKey = viewTimelineKey,
                    SchemaName = schemaName,
                    DisplayName = sourceTimeline.DisplayName,
                    BaseSchemaName = string.IsNullOrEmpty(sourceTimeline.GenericTypeName) ? null : sourceTimeline.GenericTypeName,
                    DisplayOrder = sourceTimeline.DisplayOrder,
                    SourceType = sourceTimeline.SourceTypeName,
                    SourceAddress = sourceAddress,
                    UpdateInterval = sourceTimeline.UpdateInterval,
                    Properties = privateProperties
                };

                return documentDatabase.CreateAsync(transaction, viewTimeline, cancellationToken);
            }
        }

        public Task CreateContentRowAsync(IDatabaseTransaction transaction, string changeLogKey, int contentId, byte[] content, CancellationToken cancellationToken)
        {
            using (var scope = DisposableFactory.TraceTask("", null))
            {
                // Each change log has its own content table, picked by its key.
                var selectedTable = sqlTimelineDatabaseProvider.SelectTable(changeLogKey);
                return transaction.InsertRows(selectedTable, new[] { new DbRow(contentId, content) }, cancellationToken);
            }
        }

        public Task CreateChangeRowAsync(IDatabaseTransaction transaction, string changeLogkey, int lastSequence, int contentId, CancellationToken cancellationToken)
        {
            using (var scope = DisposableFactory.TraceTask("", null))
            {
                // The table name is built from the key, while the sequence and content id are
                // bound as parameters. Type and State are always written as 1.
                var sqlInsert = $@"INSERT INTO {SqlTimelineDatabase.GetChangeTableName(changeLogkey)} (""Sequence"", [Type], [State], ContentId) VALUES (@Sequence, 1, 1, @ContentId)";
                return transaction.ExecuteNonQueryAsync(sqlInsert, new[] { DbQueryParameter.Create("Sequence", lastSequence), DbQueryParameter.Create("ContentId", contentId) }, cancellationToken);
            }
        }

        public async Task SetSequenceAsync(IDatabaseTransaction transaction, string name, int value, CancellationToken cancellationToken)
        {
            // Upsert in two steps: first update the named row. For example, name "N" with value 42
            // sets Last to 42 if "N" exists.
            var sqlUpdate = @"UPDATE Sequences SET ""Last"" = @Value WHERE [Name] = @Name";
            var affectedRows = await transaction.ExecuteNonQueryAsync(sqlUpdate, new[] { DbQueryParameter.Create("Name", name), DbQueryParameter.Create("Value", value) }, cancellationToken).ConfigureAwait(false);

            // No row was updated, so the name is new and gets inserted as ("N", 42).
            if (affectedRows == 0)
            {
                sqlUpdate = @"INSERT INTO Sequences (Name, ""Last"") VALUES (@Name, @Value)";
                await transaction.ExecuteNonQueryAsync(sqlUpdate, new[] { DbQueryParameter.Create("Name", name), DbQueryParameter.Create("Value", value) }, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
