/*
 * Turns a batch of source activities into an ordered array of Change records for a change-log
 * timeline. It first gathers the group list, group and folder ids the batch refers to. These are
 * read from the source reader in that order, because groups include the members of loaded group
 * lists and folders come only from loaded groups; ids the reader did not return are logged. Then
 * each activity's group and group list changes are written before the activity's own change.
 * Remapping dictionaries map source ids to assigned value numbers, so later references reuse those
 * numbers instead of writing duplicates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared.StartupServices;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using Shared.Storage;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using Task = System.Threading.Tasks.Task;

internal partial class MigrationStartupService : IStartupService
{
    /// <summary>
    /// Turns source activities into ordered changes, writing each referenced folder, group and
    /// group list before the entity that uses it. The remapping dictionaries and the sequence and
    /// value-number counters carry over between calls, so entries made by earlier batches are
    /// reused.
    /// </summary>
    private Change[] BuildChangeLogs(
      string timelineKey,
      ChangeLogSchema schema,
      SourceActivity[] activities,
      Dictionary<int, int> folderRemapping,
      Dictionary<int, int> groupRemapping,
      Dictionary<int, int> groupListRemapping,
      Dictionary<int, string> labelsList,
      Dictionary<string, int> groupKeyRemapping,
      Dictionary<string, int> groupListKeyRemapping,
      Dictionary<int, int> activityRemapping,
      RandomSequence sequence,
      int lastValueNo,
      CancellationToken cancellationToken)
    {
      // The context holds the caller's own dictionary instances, so mappings added while writing
      // changes are visible to the caller after this returns.
      MigrationContext context = new MigrationContext();
      context.GroupListRemapping = groupListRemapping;
      context.GroupRemapping = groupRemapping;
      context.FolderRemapping = folderRemapping;
      cancellationToken.ThrowIfCancellationRequested();

      // Distinct runs before the load filter, so each id is requested once; for example,
      // activities with group lists 7, 7 and 9 yield the ids 7 and 9.
      int[] groupListIds = activities
        .Where<SourceActivity>(CachedDelegates.Instance.HasGroupList)
        .Select<SourceActivity, int>(CachedDelegates.Instance.GetGroupListId)
        .Distinct<int>()
        .Where<int>(context.ShouldLoadGroupList)
        .ToArray<int>();
      context.GroupLists = new Dictionary<int, SourceGroupList>();
      if (groupListIds.Any<int>())
      {
        // Ids the context reports as missing after loading are joined into one logged message;
        // processing continues without them.
        Oblatix.ManicTime.Shared.Helpers.EnumerableHelper.Each<SourceGroupList>(this.sourceReader.GetGroupLists(groupListIds, cancellationToken), context.AddGroupList);
        int[] missingGroupListIds = groupListIds.Where<int>(context.IsGroupListMissing).ToArray<int>();
        if (missingGroupListIds.Any<int>())
          Logger.Log(MessageFactory.Create(ConnectionSettingFormatter.Format(StringResourceLoader.LookupString(13257), string.Join<int>(StringResourceLoader.LookupString(13298), missingGroupListIds), StringResourceLoader.LookupString(13309))));
      }
      cancellationToken.ThrowIfCancellationRequested();

      // Group ids referenced directly by activities are merged with the member ids of every group
      // list just loaded, so this step must follow the group list step.
      int[] groupIds = activities
        .Where<SourceActivity>(CachedDelegates.Instance.HasGroup)
        .Select<SourceActivity, int>(CachedDelegates.Instance.GetGroupId)
        .Concat<int>(context.GroupLists.Values.SelectMany<SourceGroupList, int>(CachedDelegates.Instance.EnumerateGroupIds))
        .Distinct<int>()
        .Where<int>(context.ShouldLoadGroup)
        .ToArray<int>();
      context.Groups = new Dictionary<int, SourceGroup>();
      if (groupIds.Any<int>())
      {
        Oblatix.ManicTime.Shared.Helpers.EnumerableHelper.Each<SourceGroup>(this.sourceReader.GetGroups(groupIds, cancellationToken), context.AddGroup);
        int[] missingGroupIds = groupIds.Where<int>(context.IsGroupMissing).ToArray<int>();
        if (missingGroupIds.Any<int>())
          Logger.Log(MessageFactory.Create(ConnectionSettingFormatter.Format(StringResourceLoader.LookupString(13281), string.Join<int>(StringResourceLoader.LookupString(13298), missingGroupIds), StringResourceLoader.LookupString(13309))));
      }
      cancellationToken.ThrowIfCancellationRequested();

      // Folder ids are taken only from loaded groups, so this step depends on the group step
      // having run.
      int[] folderIds = context.Groups.Values
        .Where<SourceGroup>(CachedDelegates.Instance.HasFolder)
        .Select<SourceGroup, int>(CachedDelegates.Instance.GetFolderId)
        .Distinct<int>()
        .Where<int>(context.ShouldLoadFolder)
        .ToArray<int>();
      context.Folders = new Dictionary<int, SourceFolder>();
      if (folderIds.Any<int>())
      {
        Oblatix.ManicTime.Shared.Helpers.EnumerableHelper.Each<SourceFolder>(this.sourceReader.GetFolders(folderIds, cancellationToken), context.AddFolder);
        int[] missingFolderIds = folderIds.Where<int>(context.IsFolderMissing).ToArray<int>();
        if (missingFolderIds.Any<int>())
          Logger.Log(MessageFactory.Create(ConnectionSettingFormatter.Format(StringResourceLoader.LookupString(12809), string.Join<int>(StringResourceLoader.LookupString(13298), missingFolderIds), StringResourceLoader.LookupString(13309))));
      }

      List<Change> changes = new List<Change>();
      foreach (SourceActivity activity in activities)
      {
        int? groupId = activity.GroupId;
        // If the activity's group cannot be written or resolved, the activity is skipped and gets
        // no change of its own.
        if (groupId.HasValue && !GroupChangeWriter.TryAddGroupChange(timelineKey, schema, groupId.Value, context.FolderRemapping, context.GroupRemapping, labelsList, context.Groups, context.Folders, changes, groupKeyRemapping, ref sequence, ref lastValueNo))
          continue;
        int? groupListId = activity.GroupListId;
        // The group list is written after the activity's own group so its member groups already
        // have value numbers where possible.
        if (groupListId.HasValue && !this.TryAddGroupChanges(timelineKey, schema, groupListId.Value, context.FolderRemapping, context.GroupRemapping, context.GroupListRemapping, labelsList, context.GroupLists, context.Groups, context.Folders, changes, groupKeyRemapping, groupListKeyRemapping, ref sequence, ref lastValueNo))
          continue;
        // A null result skips the activity without consuming a sequence value or a value number.
        EntityValues values = CreateActivityValues(timelineKey, activity, labelsList, context.GroupRemapping, context.GroupListRemapping, activityRemapping);
        if (values == null)
          continue;
        // The sequence advances before each change and lastValueNo is pre-incremented, so with
        // lastValueNo at 41 this activity gets value number 42.
        sequence = sequence.Next();
        Change change = new Change(sequence, EntityTypes.Activity, ++lastValueNo, values);
        changes.Add(change);
        // Activity ids are mapped to value numbers only when the schema's name matches the
        // Application schema's name; for other schemas the mapping stays untouched.
        if (!ChangeLogSchemaChecker.AreEqual(SchemaNameProvider.GetName(SchemaNameFactory.GetSchemaInfo(schema)), SchemaNameProvider.GetName(SchemaNameFactory.GetSchemaInfo(ChangeLogSchemas.Application))))
          continue;
        activityRemapping[activity.ActivityId] = change.ValueNo;
      }
      return changes.ToArray();
    }

    /// <summary>
    /// Writes every member group, then the group list itself, deduplicating lists by their mapped
    /// member value numbers; returns false when the list or any member cannot be resolved.
    /// </summary>
    private bool TryAddGroupChanges(
      string timelineKey,
      ChangeLogSchema schema,
      int groupListId,
      Dictionary<int, int> folderRemapping,
      Dictionary<int, int> groupRemapping,
      Dictionary<int, int> groupListRemapping,
      Dictionary<int, string> labelsList,
      Dictionary<int, SourceGroupList> groupLists,
      Dictionary<int, SourceGroup> groups,
      Dictionary<int, SourceFolder> folders,
      List<Change> changes,
      Dictionary<string, int> groupKeyRemapping,
      Dictionary<string, int> groupListKeyRemapping,
      ref RandomSequence sequence,
      ref int lastValueNo)
    {
      SourceGroupList groupList;
      // A list absent from the loaded set counts as success only if an earlier call already mapped
      // it.
      if (!groupLists.TryGetValue(groupListId, out groupList))
        return groupListRemapping.ContainsKey(groupListId);
      int[] groupIds = groupList.GroupIds;
      // The first failing member aborts the list, but member group changes already added remain in
      // changes.
      foreach (int groupId in groupIds)
      {
        if (!GroupChangeWriter.TryAddGroupChange(timelineKey, schema, groupId, folderRemapping, groupRemapping, labelsList, groups, folders, changes, groupKeyRemapping, ref sequence, ref lastValueNo))
          return false;
      }
      EntityValues values = CreateGroupListValues(groupList, groupRemapping);
      // The key joins the member value numbers stored under the schema's key name with a looked-up
      // separator, so two source lists whose members map to the same numbers in the same order
      // share one key.
      string key = string.Join<int>(StringResourceLoader.LookupString(13246), values.GetValue<int[]>(schema.Entities[EntityTypes.GroupList].KeyName));
      // A duplicate list adds no change; its source id is mapped to the existing value number
      // instead.
      if (groupListKeyRemapping.ContainsKey(key))
      {
        int existingValueNo = groupListKeyRemapping[key];
        groupLists.Remove(groupList.GroupListId);
        groupListRemapping[groupList.GroupListId] = existingValueNo;
        return true;
      }
      sequence = sequence.Next();
      Change change = new Change(sequence, EntityTypes.GroupList, ++lastValueNo, values);
      changes.Add(change);
      groupListKeyRemapping[key] = change.ValueNo;
      // Removing the written list makes later references fall through to the remapping check at
      // the top, so each list is written once.
      groupLists.Remove(groupList.GroupListId);
      groupListRemapping[groupList.GroupListId] = change.ValueNo;
      return true;
    }

    /// <summary>
    /// Writes a folder change once per loaded folder; later calls for the same id find it removed
    /// and succeed through folderRemapping, while an unknown id returns false.
    /// </summary>
    private static bool TryAddFolderChange(
      string timelineKey,
      int folderId,
      Dictionary<int, int> folderRemapping,
      Dictionary<int, SourceFolder> folders,
      List<Change> changes,
      ref RandomSequence sequence,
      ref int lastValueNo)
    {
      SourceFolder folder;
      if (!folders.TryGetValue(folderId, out folder))
        return folderRemapping.ContainsKey(folderId);
      sequence = sequence.Next();
      Change change = new Change(sequence, EntityTypes.Folder, ++lastValueNo, CreateFolderValues(timelineKey, folder));
      changes.Add(change);
      folders.Remove(folder.FolderId);
      folderRemapping[folder.FolderId] = change.ValueNo;
      return true;
    }

    public static EntityKeyItem BuildEntityKey(
      Change change,
      ChangeLogSchema schema)
    {
      // Entity types whose schema entry has no key name produce no key item.
      string keyName = schema.Entities[change.EntityType].KeyName;
      if (keyName == null)
        return null;
      // The key value is rendered as id XML through EntityKeyFactory, and the source row ids are
      // copied into an array.
      return new EntityKeyItem(change.EntityType, FormatValue(change.Values[keyName]), change.SourceRowIds.ToArray(), change.ValueNo);
    }

    private static string FormatValue(object value) => EntityKeyFactory.Create(value).ToIdXml();

    private static IEnumerable<SourceTimeline> OrderTimelines(
      IEnumerable<SourceTimeline> list)
    {
      // Timelines are ordered by source type first, then by schema.
      IOrderedEnumerable<SourceTimeline> source = list.OrderBy<SourceTimeline, int>(CachedDelegates.Instance.GetSourceTypeOrder);
      // OrderBy is stable, so timelines with equal source type and schema order keep their input
      // order.
      return source.ThenBy<SourceTimeline, int>(CachedDelegates.Instance.GetSchemaOrder);
    }

    /// <summary>
    /// Stopping needs no work here and returns an already completed task.
    /// </summary>
    public Task StopAsync(CancellationToken cancellationToken) => Task.FromResult<bool>(true);
}
