using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins;
using Shared.Storage.Databases;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs.Indexes;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core
{
    public partial class TargetCoreDatabase
    {
        /// <summary>
        /// A target timeline is its change log: the key's tables and change-log document.
        /// </summary>
        public async Task<Timeline> CreateTimelineAsync(IDatabaseTransaction transaction, string timelineKey, string schemaName, CancellationToken cancellationToken)
        {
            await CreateChangeLogAsync(transaction, timelineKey, cancellationToken).ConfigureAwait(false);
            return new Timeline(timelineKey, schemaName);
        }

        public Task<ChangeLogIndex> CreateChangeLogIndexAsync(IDatabaseTransaction transaction, ChangeLogIndex index, CancellationToken cancellationToken)
        {
            return documentDatabase.CreateAsync(transaction, index, cancellationToken);
        }

        /// <summary>
        /// Stores one compressed change-log document as the content row numbered documentNo of the
        /// change log named tableName, and its change row at sequence documentNo.
        /// </summary>
        public async Task MigrateChangeLogsAsync(IDatabaseTransaction transaction, string tableName, int documentNo, byte[] compressedChanges, CancellationToken cancellationToken)
        {
            await CreateContentRowAsync(transaction, tableName, documentNo, compressedChanges, cancellationToken).ConfigureAwait(false);
            await CreateChangeRowAsync(transaction, tableName, documentNo, documentNo, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// The change log's sequence takes the id of its last change; its last document number is
        /// kept in its ChangeLogDto, so documentNo is not stored here.
        /// </summary>
        public Task SaveLastSourceChangeLogIdAsync(IDatabaseTransaction transaction, string tableName, int lastSourceChangeLogId, int documentNo, CancellationToken cancellationToken)
        {
            return SetSequenceAsync(transaction, tableName, lastSourceChangeLogId, cancellationToken);
        }

        /// <summary>
        /// A key already taken by a view timeline (two timelines of one calendar) is refused:
        /// the later timeline is not migrated, as the server helper does for its parent key.
        /// </summary>
        private static bool UpdateViewTimeline(SourceTimeline sourceTimeline, string timelineKey, MigrationInfo migrationInfo, out string viewTimelineKey, out string sourceAddress, out string schemaName, out Dictionary<string, object> properties)
        {
            return TimelinePluginsHelper.MigrateTargetValues(sourceTimeline, timelineKey, migrationInfo, out viewTimelineKey, out sourceAddress, out schemaName, out properties)
                && !migrationInfo.TargetState.ViewTimelines.Select(x => x.TimelineKey).Contains(viewTimelineKey);
        }
    }
}
