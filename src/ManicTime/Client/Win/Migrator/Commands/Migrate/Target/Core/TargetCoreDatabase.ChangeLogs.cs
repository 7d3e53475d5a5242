using System.Collections.Generic;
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
        /// Suffix of the sequence that holds a change log's last document number.
        /// </summary>
        public const string DocumentSequenceSuffix = "/Documents";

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
        /// The change log's sequence takes the id of its last change, and its document sequence the
        /// number of its last document.
        /// </summary>
        public async Task SaveLastSourceChangeLogIdAsync(IDatabaseTransaction transaction, string tableName, int lastSourceChangeLogId, int documentNo, CancellationToken cancellationToken)
        {
            await SetSequenceAsync(transaction, tableName, lastSourceChangeLogId, cancellationToken).ConfigureAwait(false);
            await SetSequenceAsync(transaction, tableName + DocumentSequenceSuffix, documentNo, cancellationToken).ConfigureAwait(false);
        }

        private static bool UpdateViewTimeline(SourceTimeline sourceTimeline, string timelineKey, MigrationInfo migrationInfo, out string viewTimelineKey, out string sourceAddress, out string schemaName, out Dictionary<string, object> properties)
        {
            return TimelinePluginsHelper.MigrateTargetValues(sourceTimeline, timelineKey, migrationInfo, out viewTimelineKey, out sourceAddress, out schemaName, out properties);
        }
    }
}
