/*
 * Moves queued change-log entries into a target table as compressed documents. Chunks are dequeued
 * first, then compressed in parallel, then written one by one inside the caller's transaction.
 * Each written document gets the next document number, and the last source change-log id it
 * contains is saved with it. The method returns the last document number used and the number of
 * Insert changes written.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core;
using ManicTime.Client.Win.Migrator.Infrastructure;
using Newtonsoft.Json;
using Shared.Storage.Databases;
using Shared.Storage.Timelines.ChangeLogs;

using Autofac;

using Oblatix.ManicTime.Shared.StartupServices;
using ManicTime.Client.Win.Migrator.Commands;
using ManicTime.Client.Win.Migrator.Commands.Migrate;

using Shared.Storage;

partial class MigrationStartupService : IStartupService
{
    async Task<Tuple<int, int>> MigrateChangeLogsInParallel(
        int initialDocumentCount,
        ConcurrentQueue<Change> sourceChangeLogsToMigrate,
        int batchSize,
        bool flushAll,
        IDatabaseTransaction transaction,
        string tableName,
        CancellationToken cancellation)
    {
        var result = initialDocumentCount;
        var changesToMigrateFromSingleDocument = new List<Change[]>();
        // Without flushAll, fewer than batchSize leftovers stay queued for a later call. With
        // flushAll, a remainder smaller than batchSize is split into one-change chunks. For
        // example, 7 queued with batchSize 3 gives chunks of 3, 3, 1, 1 under flushAll, and 3, 3
        // leaving 1 otherwise.
        while (sourceChangeLogsToMigrate.Count >= (flushAll ? 1 : batchSize))
        {
            changesToMigrateFromSingleDocument.Add(
                sourceChangeLogsToMigrate.DequeueRange(sourceChangeLogsToMigrate.Count >= batchSize ? batchSize : 1).ToArray());
        }

        // The index is attached before AsParallel and sorted on afterwards, so documents are
        // written in dequeue order.
        var changesToMigrateFromMultipleDocumentsInParallel = changesToMigrateFromSingleDocument
            .Select((x, i) => new { ChangesChunk = x, Index = i })
            .AsParallel()
            .Select(x => new
            {
                x.Index,
                ChangeBatches = x.ChangesChunk,
                SerializedValue = new ChangeLogDocument { Changes = x.ChangesChunk }.Compress()
            })
            .OrderBy(x => x.Index)
            .ToArray();

        foreach (var changesChunkWithSerializedValue in changesToMigrateFromMultipleDocumentsInParallel)
        {
            // The pre-increment numbers documents from initialDocumentCount + 1; with 10 and two
            // chunks they get 11 and 12, and 12 is returned.
            await this.targetCoreDatabase.MigrateChangeLogsAsync(
                transaction,
                tableName,
                ++result,
                changesChunkWithSerializedValue.SerializedValue,
                cancellation).ConfigureAwait(false);

            // The last migrated source id is recorded after every document in the same
            // transaction, tied to that document's number.
            await this.targetCoreDatabase.SaveLastSourceChangeLogIdAsync(
                transaction,
                tableName,
                changesChunkWithSerializedValue.ChangeBatches.Last().ChangeLogId,
                result,
                cancellation).ConfigureAwait(false);
        }

        // Only Insert actions are counted; updates and deletes in the same chunks are excluded.
        var insertedChangeCount = changesToMigrateFromMultipleDocumentsInParallel.Sum(x => x.ChangeBatches.Count(y => y.ActionType == ActionType.Insert));
        return Tuple.Create(result, insertedChangeCount);
    }
}
