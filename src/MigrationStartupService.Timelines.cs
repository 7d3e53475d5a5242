/*
 * Moves the source's timelines into the target's change logs. GetSourceTimelinesAsync fills
 * migrationInfo.SourceTimelines, and MigrateTimelinesAsync then walks that array inside one
 * transaction. For each timeline it creates a view timeline, a timeline, its change log and an
 * entity-key index. MigrateTimelineChangeLogAsync writes a timeline's first folder or group
 * changes, then its activities in batches, carrying the sequence and the highest value number from
 * one batch to the next. Dictionaries that map source row ids to value numbers let a later change
 * name an earlier one. The value builders and GroupChangeWriter require those maps to hold every
 * id they look up, so writing order matters.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core;
using Oblatix.ManicTime.Shared.DeviceInformation;
using Oblatix.ManicTime.Shared.StartupServices;
using Oblatix.ManicTime.Shared.SystemInformation;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Indexes;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;
using Shared.Storage.Timelines.ChangeLogs.Schema;

internal partial class MigrationStartupService : IStartupService
{
    /// <summary>
    /// Activities are read and turned into changes this many at a time.
    /// </summary>
    private const int ActivityBatchSize = 1000;

    /// <summary>
    /// Name of the sequence that counts the source's data changes; copied as it is.
    /// </summary>
    internal const string ChangeLogSequenceName = "ChangeLog";

    /// <summary>
    /// Must run before MigrateTimelinesAsync, which reads migrationInfo.SourceTimelines. The
    /// id-to-type map is filled with the indexer, so a repeated timeline id keeps the last type
    /// name. The work is synchronous and a completed task is returned.
    /// </summary>
    private Task GetSourceTimelinesAsync(MigrationInfo migrationInfo, CancellationToken cancellationToken)
    {
        migrationInfo.SourceTimelines = OrderTimelines(sourceReader.GetTimelines(cancellationToken)).ToArray();
        foreach (SourceTimeline sourceTimeline in migrationInfo.SourceTimelines)
            migrationInfo.TargetSourceSchemasById[sourceTimeline.TimelineId] = sourceTimeline.TypeName;
        return Task.FromResult(true);
    }

    /// <summary>
    /// Writes the environment document, then for each source timeline its view timeline, its
    /// change log and its entity-key index, all in one transaction: a failure writes nothing.
    /// </summary>
    private async Task<Tuple<SourceTimeline, Timeline, ViewTimeline>[]> MigrateTimelinesAsync(MigrationInfo migrationInfo, CancellationToken cancellationToken)
    {
        using (DisposableFactory.Create("Timelines Migration", null))
        {
            var listOfAllMigratedTimelines = new List<Tuple<SourceTimeline, Timeline, ViewTimeline>>();
            SourceTimeline[] sourceTimelines = migrationInfo.SourceTimelines;
            // Activity ids of application timelines, remapped to value numbers; ordering puts those
            // timelines first so later timelines' text data can name them.
            var activityRemapping = new Dictionary<int, int>();
            // Each timeline's activities are counted up front, with one extra read per timeline,
            // so the progress reporter knows its total before any change is written. The map is
            // keyed by the SourceTimeline object itself.
            Dictionary<SourceTimeline, int> activityCounts = sourceTimelines.ToDictionary(x => x, x => sourceReader.CountActivities(x.TimelineId, cancellationToken));
            // For timelines of 300 and 0 activities the total is 300. When there are no activities
            // at all the total is 1, so the reporter is never given 0.
            Action<long> progress = progressReport.GetReporter(Math.Max(1, activityCounts.Values.Sum()), 100);
            long done = 0;

            // Every write below goes through this one transaction, and Commit is reached only
            // after the last timeline.
            using (IDatabaseTransaction migrationTransaction = await targetDatabase.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
            {
                // The device's environment id is written once, before any timeline, into the
                // environment document.
                DeviceInfo deviceInfo = await new SystemEnvironment().GetDeviceInfoAsync(cancellationToken).ConfigureAwait(false);
                await targetCoreDatabase.CreateEnvironmentDocumentAsync(migrationTransaction, deviceInfo.EnvironmentId, cancellationToken).ConfigureAwait(false);

                foreach (SourceTimeline sourceTimeline in sourceTimelines)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // Format "N" gives 32 hex digits with no hyphens; this key is fresh for each
                    // timeline.
                    string timelineKey = Guid.NewGuid().ToString("N");
                    ViewTimeline viewTimeline = await targetCoreDatabase.CreateViewTimelineAsync(migrationTransaction, sourceTimeline, timelineKey, migrationInfo, cancellationToken).ConfigureAwait(false);
                    // A null view timeline means the target takes no such timeline. The timeline
                    // is logged and skipped: it gets no change log, no index and no entry in the
                    // returned array.
                    if (viewTimeline == null)
                    {
                        Logger.Info(LogMessage.Create("Timeline not migrated: " + sourceTimeline.TimelineId));
                        continue;
                    }
                    // Later steps find the target view timeline and its key through the source
                    // timeline id.
                    migrationInfo.Timelines[sourceTimeline.TimelineId] = viewTimeline;
                    migrationInfo.SystemTimelineIds[sourceTimeline.TimelineId] = viewTimeline.TimelineKey;
                    migrationInfo.TargetState.ViewTimelines.Add(viewTimeline);

                    // The change log follows the view timeline, whose key and schema a plug-in may replace.
                    Timeline timeline = await targetCoreDatabase.CreateTimelineAsync(migrationTransaction, viewTimeline.TimelineKey, viewTimeline.SchemaName, cancellationToken).ConfigureAwait(false);
                    // doneBefore is copied so the callback keeps this timeline's start. Example:
                    // with 300 done and 500 activities, a change count of 650 reports 300 +
                    // min(650, 500) = 800.
                    long doneBefore = done;
                    // Changes count folders and groups too: a timeline reports no more than its activities.
                    Tuple<ChangeLog, EntityKeyItem[]> lastChangeLog = await MigrateTimelineChangeLogAsync(timeline, migrationTransaction, sourceTimeline, activityRemapping, count => progress(doneBefore + Math.Min(count, activityCounts[sourceTimeline])), cancellationToken).ConfigureAwait(false);
                    // Advances by the counted activities, not by the changes written, so the next
                    // timeline starts where this one is allowed to end.
                    done += activityCounts[sourceTimeline];

                    // The index is keyed by the timeline's key and lists the entity keys the
                    // context gathered for this timeline.
                    await targetCoreDatabase.CreateChangeLogIndexAsync(migrationTransaction, new ChangeLogIndex { ChangeLogKey = timeline.Key, Items = lastChangeLog.Item2 }, cancellationToken).ConfigureAwait(false);
                    listOfAllMigratedTimelines.Add(Tuple.Create(sourceTimeline, timeline, viewTimeline));
                }

                migrationTransaction.Commit();
            }
            return listOfAllMigratedTimelines.ToArray();
        }
    }

    /// <summary>
    /// Migrates one timeline's folders, groups, group lists and activities into its change log;
    /// returns the activities' entity keys.
    /// </summary>
    private async Task<Tuple<ChangeLog, EntityKeyItem[]>> MigrateTimelineChangeLogAsync(Timeline timeline, IDatabaseTransaction transaction, SourceTimeline sourceTimeline, Dictionary<int, int> activityRemapping, Action<long> progressCallback, CancellationToken cancellationToken)
    {
        using (DisposableFactory.Create("ChangeLog Migration", null))
        {
            // The change log was created with the timeline just before this call, inside the same
            // transaction, and is read back through it.
            SqlChangeLog changeLog = await targetCoreDatabase.GetChangeLogAsync(transaction, timeline.Key, cancellationToken).ConfigureAwait(false);
            // One context per timeline gathers the queued changes, the entity keys and the counts.
            // flushAsync is set after the initializer because it names the context's own
            // ExecuteAsync.
            var context = new TimelineMigrationContext
            {
                timeline = timeline,
                migrator = this,
                transaction = transaction,
                cancellationToken = cancellationToken,
                changeQueue = new ConcurrentQueue<Change>(),
                entityKeys = new List<EntityKeyItem>(),
                changeLog = changeLog,
                progressCallback = progressCallback
            };
            context.flushAsync = context.ExecuteAsync;
            Action<Change> changeAction = context.ApplyChange;

            // Maps from source row id to value number, kept for the whole timeline so each batch
            // reuses what earlier batches wrote. groupKeyRemapping maps a group key to its value
            // number, letting groups with the same key share one change.
            var folderRemapping = new Dictionary<int, int>();
            var groupRemapping = new Dictionary<int, int>();
            var groupListRemapping = new Dictionary<int, int>();
            var labels = new Dictionary<int, string>();
            var groupKeyRemapping = new Dictionary<string, int>();
            var groupListKeyRemapping = new Dictionary<string, int>();
            ChangeLogSchema schema = ChangeLogSchemas.Get(timeline.SchemaName);

            // Well-known document folders and computer-usage groups first; other timelines start
            // with their folders that carry a color.
            Change[] firstChanges = BuildChanges(timeline.SchemaName, schema, folderRemapping, groupRemapping, labels, groupKeyRemapping, cancellationToken);
            // When BuildChanges yields nothing, only folders with a nonzero color are written
            // first. Their source ids are mapped from SourceRowIds[0], which CreateFolderValues
            // fills with the folder id.
            if (!firstChanges.Any())
            {
                Dictionary<int, int> folderColors = sourceReader.GetFolders(sourceTimeline.TimelineId, cancellationToken).Where(x => x.Color != 0).ToDictionary(x => x.FolderId, x => x.Color);
                firstChanges = BuildFolderChanges(timeline.SchemaName, sourceTimeline.TimelineId, folderColors, null, 0, cancellationToken);
                foreach (Change change in firstChanges)
                    folderRemapping[change.SourceRowIds[0]] = change.ValueNo;
            }
            // The first batch continues from these. Example: first changes with value numbers 1 to
            // 4 leave counter at 4. With no first changes, counter is 0 and lastSequence is null.
            RandomSequence lastSequence = firstChanges.LastOrDefault()?.Sequence;
            int counter = firstChanges.Select(x => x.ValueNo).DefaultIfEmpty(0).Max();
            foreach (Change change in firstChanges)
                changeAction(change);

            // Activities are grouped by their position divided by ActivityBatchSize: 2500
            // activities become batches of 1000, 1000 and 500, each kept in source order.
            using (IEnumerator<SourceActivity[]> activityBatches = sourceReader.GetActivities(sourceTimeline.TimelineId, cancellationToken)
                .Select((activity, index) => new { activity, index }).GroupBy(x => x.index / ActivityBatchSize, x => x.activity).Select(x => x.ToArray()).GetEnumerator())
            {
                while (activityBatches.MoveNext())
                {
                    // Every remapping is shared with the batch builder, so groups and folders
                    // written in one batch are not written again in a later one.
                    Change[] changes = BuildChangeLogs(timeline.Key, schema, activityBatches.Current, folderRemapping, groupRemapping, groupListRemapping, labels, groupKeyRemapping, groupListKeyRemapping, activityRemapping, lastSequence, counter, cancellationToken);
                    foreach (Change change in changes)
                        changeAction(change);
                    // The batch took its sequence and value numbers from copies: continue after them.
                    lastSequence = changes.LastOrDefault()?.Sequence ?? lastSequence;
                    // A batch that adds no changes keeps the previous sequence and counter.
                    counter = changes.Select(x => x.ValueNo).DefaultIfEmpty(counter).Max();
                    // Runs the context's ExecuteAsync after each batch, before the next batch is
                    // built.
                    await context.flushAsync().ConfigureAwait(false);
                }
            }

            // Whatever is still queued after the last batch goes through
            // MigrateChangeLogsInParallel. Its second value is added to the count, and its first
            // value becomes the change log's last document number.
            Tuple<int, int> last = await MigrateChangeLogsInParallel(context.changeCount, context.changeQueue, changeLog.ChangesPerDocument, true, transaction, changeLog.Key, cancellationToken).ConfigureAwait(false);
            context.totalCount += last.Item2;
            changeLog.LastDocumentNo = last.Item1;
            // The updated last document number is saved through the same transaction before the
            // final progress report.
            await targetCoreDatabase.UpdateChangeLogAsync(transaction, changeLog, cancellationToken).ConfigureAwait(false);
            // The caller's callback caps this total at the timeline's activity count.
            progressCallback(context.totalCount);
            return Tuple.Create(new ChangeLog(), context.entityKeys.ToArray());
        }
    }

    /// <summary>
    /// Copies the source's data-change sequence into the target, when the source has one.
    /// </summary>
    private async Task MigrateChangeLogAsync(CancellationToken cancellationToken)
    {
        // A source without this sequence leaves the target's sequence alone, and no transaction is
        // opened.
        int? lastChange = sourceReader.GetSequenceValue(ChangeLogSequenceName, cancellationToken);
        if (lastChange == null)
            return;
        using (IDatabaseTransaction transaction = await targetDatabase.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
        {
            await targetCoreDatabase.SetSequenceAsync(transaction, ChangeLogSequenceName, lastChange.Value, cancellationToken).ConfigureAwait(false);
            transaction.Commit();
        }
    }

    /// <summary>
    /// SourceRowIds keeps the source folder id on the values, so a written change can be mapped
    /// back to the folder.
    /// </summary>
    private static EntityValues CreateFolderValues(string timelineKey, SourceFolder folder)
    {
        return new EntityValues
        {
            SourceRowIds = new[] { folder.FolderId },
            [EntityValueNames.Key] = folder.Key,
            [EntityValueNames.Name] = folder.DisplayName,
            [EntityValueNames.Color] = folder.Color
        };
    }

    /// <summary>
    /// The folder's value number is read with the indexer, so a folder id must already be in
    /// folderRemapping. TryAddGroupChange ensures this by writing the folder first, or by dropping
    /// it with WithoutFolder.
    /// </summary>
    private static EntityValues CreateGroupValues(SourceGroup group, Dictionary<int, int> folderRemapping)
    {
        return new EntityValues
        {
            SourceRowIds = new[] { group.GroupId },
            [EntityValueNames.Key] = group.Key,
            [EntityValueNames.Name] = group.DisplayName,
            [EntityValueNames.Color] = group.Color,
            [EntityValueNames.FolderValueNo] = group.FolderId.HasValue ? folderRemapping[group.FolderId.Value] : (int?)null
        };
    }

    /// <summary>
    /// Each member group must already be in groupRemapping. Member order is kept, as AddGroupList
    /// joins the rows.
    /// </summary>
    private static EntityValues CreateGroupListValues(SourceGroupList groupList, Dictionary<int, int> groupRemapping)
    {
        return new EntityValues
        {
            SourceRowIds = new[] { groupList.GroupListId },
            [EntityValueNames.GroupValueNos] = groupList.GroupIds.Select(x => groupRemapping[x]).ToArray(),
            [EntityValueNames.Color] = groupList.Color
        };
    }

    /// <summary>
    /// Null when the activity's group or group list was not written. Text-data values that name an
    /// activity id carry that activity's value number, or are left out when it has none.
    /// </summary>
    private static EntityValues CreateActivityValues(string timelineKey, SourceActivity activity, Dictionary<int, string> labelsList, Dictionary<int, int> groupRemapping, Dictionary<int, int> groupListRemapping, Dictionary<int, int> activityRemapping)
    {
        var values = new EntityValues
        {
            SourceRowIds = new[] { activity.ActivityId },
            [EntityValueNames.Name] = activity.DisplayName,
            [EntityValueNames.StartTime] = activity.StartTime,
            [EntityValueNames.EndTime] = activity.EndTime
        };
        // Example: an activity whose GroupId of 7 is not in groupRemapping gets null, and the
        // caller then writes nothing for it.
        int valueNo;
        if (activity.GroupId.HasValue)
        {
            if (!groupRemapping.TryGetValue(activity.GroupId.Value, out valueNo))
                return null;
            values[EntityValueNames.GroupValueNo] = valueNo;
        }
        if (activity.GroupListId.HasValue)
        {
            if (!groupListRemapping.TryGetValue(activity.GroupListId.Value, out valueNo))
                return null;
            values[EntityValueNames.GroupListValueNo] = valueNo;
        }
        // The text-data values are set last, so they replace any earlier value of the same name.
        foreach (KeyValuePair<string, object> pair in SourceEntityTextDataHelper.GetMappedValuesFromTextData(activity.TextData, activityRemapping))
            values[pair.Key] = pair.Value;
        return values;
    }

    /// <summary>
    /// The folders, groups and group lists one batch of activities needs, and what of them is
    /// already written (the remappings carried from batch to batch).
    /// </summary>
    internal sealed class MigrationContext
    {
        /// <summary>
        /// The remappings hold what is already written; Folders, Groups and GroupLists hold source
        /// rows loaded but not yet written.
        /// </summary>
        public Dictionary<int, int> FolderRemapping;
        public Dictionary<int, int> GroupRemapping;
        public Dictionary<int, int> GroupListRemapping;
        public Dictionary<int, SourceFolder> Folders;
        public Dictionary<int, SourceGroup> Groups;
        public Dictionary<int, SourceGroupList> GroupLists;

        /// <summary>
        /// The ShouldLoad checks ask whether an id is already written, while the IsMissing checks
        /// ask whether its row is already loaded.
        /// </summary>
        internal bool ShouldLoadGroupList(int id) => !GroupListRemapping.ContainsKey(id);

        internal bool ShouldLoadGroup(int id) => !GroupRemapping.ContainsKey(id);

        internal bool ShouldLoadFolder(int id) => !FolderRemapping.ContainsKey(id);

        /// <summary>
        /// The reader gives one row per member: rows of one list are joined in their order.
        /// </summary>
        internal void AddGroupList(SourceGroupList groupList)
        {
            SourceGroupList existing;
            // Rows (5, [1]) then (5, [2]) give list 5 with groups [1, 2]. The first row's color
            // and DeleteWhenNotUsed are kept.
            GroupLists[groupList.GroupListId] = GroupLists.TryGetValue(groupList.GroupListId, out existing)
                ? new SourceGroupList(existing.GroupListId, existing.DeleteWhenNotUsed, existing.Color, existing.GroupIds.Concat(groupList.GroupIds).ToArray())
                : groupList;
        }

        internal void AddGroup(SourceGroup group) => Groups[group.GroupId] = group;

        internal void AddFolder(SourceFolder folder) => Folders[folder.FolderId] = folder;

        internal bool IsGroupListMissing(int id) => !GroupLists.ContainsKey(id);

        internal bool IsGroupMissing(int id) => !Groups.ContainsKey(id);

        internal bool IsFolderMissing(int id) => !Folders.ContainsKey(id);
    }

    /// <summary>
    /// Writes one group change and keeps the folder, group and group-key maps in step with it.
    /// </summary>
    internal static class GroupChangeWriter
    {
        /// <summary>
        /// Writes the group (after its folder) unless it is already written. A group whose folder
        /// cannot be written is written without it; groups with the same key share one change.
        /// </summary>
        internal static bool TryAddGroupChange(string timelineKey, ChangeLogSchema schema, int groupId, Dictionary<int, int> folderRemapping, Dictionary<int, int> groupRemapping, Dictionary<int, string> labelsList, Dictionary<int, SourceGroup> groups, Dictionary<int, SourceFolder> folders, List<Change> changes, Dictionary<string, int> groupKeyRemapping, ref RandomSequence sequence, ref int lastValueNo)
        {
            SourceGroup group;
            // A group that is not loaded counts as written only when an earlier call mapped it;
            // otherwise the caller gets false.
            if (!groups.TryGetValue(groupId, out group))
                return groupRemapping.ContainsKey(groupId);
            // The folder is written before the group, so CreateGroupValues finds its value number.
            if (group.FolderId.HasValue && !TryAddFolderChange(timelineKey, group.FolderId.Value, folderRemapping, folders, changes, ref sequence, ref lastValueNo))
                group = group.WithoutFolder();
            EntityValues values = CreateGroupValues(group, folderRemapping);
            string key = values.GetValue<string>(schema.Entities[EntityTypes.Group].KeyName);
            int existingValueNo;
            // The group leaves the loaded set before writing, so a later call for the same id
            // takes the early return and reads the mapping.
            groups.Remove(group.GroupId);
            // Example: groups 3 and 9 with key "A" give one change. Group 9 maps to group 3's
            // value number and adds no change.
            if (key != null && groupKeyRemapping.TryGetValue(key, out existingValueNo))
            {
                groupRemapping[group.GroupId] = existingValueNo;
                return true;
            }
            // Both counters are passed by reference, so the caller continues after this change.
            // Example: lastValueNo 4 gives a change with value number 5.
            sequence = sequence.Next();
            var change = new Change(sequence, EntityTypes.Group, ++lastValueNo, values);
            changes.Add(change);
            if (key != null)
                groupKeyRemapping[key] = change.ValueNo;
            groupRemapping[group.GroupId] = change.ValueNo;
            return true;
        }
    }

    /// <summary>
    /// Writes the well-known computer-usage groups, going through the same group writer as any
    /// other group.
    /// </summary>
    internal static class MigrateComputerUsageActivitiesCommand
    {
        /// <summary>
        /// A well-known computer-usage group is written like any group, after its folder.
        /// </summary>
        internal static void MigrateComputerUsageActivity(string sourceChangeLogSchemaName, ChangeLogSchema changeLogSchema, int groupId, Dictionary<int, int> folderRemapping, Dictionary<int, int> groupRemapping, Dictionary<int, string> labelsList, Dictionary<int, SourceGroup> groups, Dictionary<int, SourceFolder> folders, List<Change> changes, Dictionary<string, int> groupKeyRemapping, ref RandomSequence sequence, ref int lastValueNo)
        {
            // The result is not checked: a group that is not loaded and not mapped simply adds no
            // change.
            GroupChangeWriter.TryAddGroupChange(sourceChangeLogSchemaName, changeLogSchema, groupId, folderRemapping, groupRemapping, labelsList, groups, folders, changes, groupKeyRemapping, ref sequence, ref lastValueNo);
        }
    }

    internal sealed partial class CachedDelegates
    {
        /// <summary>
        /// One shared instance, whose methods read only their argument.
        /// </summary>
        internal static readonly CachedDelegates Instance = new CachedDelegates();

        internal bool HasGroupList(SourceActivity activity) => activity.GroupListId.HasValue;

        /// <summary>
        /// Value throws when GroupListId has none, so HasGroupList must be checked first.
        /// </summary>
        internal int GetGroupListId(SourceActivity activity) => activity.GroupListId.Value;

        internal bool HasGroup(SourceActivity activity) => activity.GroupId.HasValue;
    }
}
