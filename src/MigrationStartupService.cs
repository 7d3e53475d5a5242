/*
 * Builds the settings and change-log records for a migration from data read through the shared
 * sourceReader. Two methods update a DynamicSettings passed by ref: one copies a single integer
 * setting, the other copies the server list through MigrateServersCommand and records when it was
 * imported on migrationInfo. The other two read folders or groups and turn them into Change
 * arrays. In those, a RandomSequence and a running change-log id are passed by ref into the helper
 * for each item, so every record continues the sequence and numbering left by the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autofac;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.StartupServices;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Server;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagShortcuts;
using Shared.Storage;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

internal partial class MigrationStartupService : IStartupService
{
    /// <summary>
    /// Writes the result of Set back into the caller's variable only when the source holds a
    /// non-zero integer under the looked-up name. For example, a stored 57 is written under the
    /// second name, while a missing value or 0 leaves the settings unchanged.
    /// </summary>
    private void UpdateSettingsVersion(ref DynamicSettings filteredDynamicSettings, CancellationToken cancellationToken)
    {
        using (Logger.CreateScope("GetLastSynchronizedDataChangesCommand Migration", null))
        {
            int? lastUsedDataChangeId = sourceReader.GetIntSetting(StringResourceLoader.LookupString(12923), cancellationToken);
            if (lastUsedDataChangeId == null || lastUsedDataChangeId == 0)
                return;
            filteredDynamicSettings = filteredDynamicSettings.Set(StringResourceLoader.LookupString(12905), lastUsedDataChangeId.Value);
        }
    }

    /// <summary>
    /// MigrateServersCommand.Setup returns an optional import time and the server DTOs. When at
    /// least one server exists, the time goes onto migrationInfo, the entry flagged Current becomes
    /// one setting, and all the others become a second setting.
    /// </summary>
    private void ImportServerSettings(MigrationInfo migrationInfo, ref DynamicSettings filteredDynamicSettings, CancellationToken cancellationToken)
    {
        using (Logger.CreateScope("Servers Migration", null))
        {
            Tuple<int?, SettingsServerDto[]> result = MigrateServersCommand.Setup(sourceReader, migrationLogic, migrationInfo, cancellationToken);
            var importedDateTime = result.Item1;
            SettingsServerDto[] serverDtos = result.Item2;

            // An empty array returns before migrationInfo is touched, so ServersImportedDateTime
            // keeps whatever value it already had.
            if (!serverDtos.Any())
                return;//nothing to do

            migrationInfo.ServersImportedDateTime = importedDateTime;
            SettingsServerDto firstServerDto = serverDtos.First(x => x.Current);
            SettingsServerDto[] dtosToRemove = new[] { firstServerDto };
            // Except removes the current entry from the sync list and also drops repeated entries
            // under the DTO's equality. For example, three servers with the second one Current
            // give one current setting and a two-element sync array.
            SettingsServerDto[] dtosToSync = serverDtos.Except(dtosToRemove).ToArray();
            filteredDynamicSettings = filteredDynamicSettings.Set(StringResourceLoader.LookupString(12850), firstServerDto);
            filteredDynamicSettings = filteredDynamicSettings.Set(StringResourceLoader.LookupString(12857), dtosToSync);
        }
    }

    #region private methods

    /// <summary>
    /// Chooses its work by the source schema name: the document and computer-usage schemas each
    /// produce changes, and any other name gives an empty array. Both branches first check that
    /// every well-known key is present in the source before building anything.
    /// </summary>
    private Change[] BuildChanges(string sourceChangeLogSchemaName, ChangeLogSchema changeLogSchema, Dictionary<int, int> folderRemapping, Dictionary<int, int> groupRemapping, Dictionary<int, string> labelsList, Dictionary<string, int> groupKeyRemapping, CancellationToken cancellationToken)
    {
        using (Logger.CreateScope(StringResourceLoader.LookupString(12820), null))
        {
            if (sourceChangeLogSchemaName == ChangeLogSchemas.Document.Schema.Name)
            {
                string[] documentKeysToLookup = new[]
                {
                    DocumentFolderKeys.GetKeyHashFromKey(DocumentFolderKeys.WebSites),
                    DocumentFolderKeys.GetKeyHashFromKey(DocumentFolderKeys.Files)
                };

                Dictionary<int, SourceFolder> sourceDocumentFoldersById = sourceReader
                    .GetFolders(documentKeysToLookup, cancellationToken)
                    .ToDictionary(x => x.FolderId);

                // Each key hash must match the Key of a returned folder; a missing key throws
                // before any change is built.
                string[] documentKeysNotFound = documentKeysToLookup.Where(x => !sourceDocumentFoldersById.Values.Any(f => f.Key == x)).Select(DocumentFolderKeys.GetDisplayKeyFromKeyHash).ToArray();
                if (documentKeysNotFound.Any())
                    throw new Exception("DocumentFolders not found in source database: " + string.Join(", ", documentKeysNotFound) + StringResourceLoader.LookupString(13309));

                var migratedChangeLogs = new List<Change>();
                // The sequence starts as null and the id counter at 0. Both are passed by ref, so
                // each TryAddFolderChange call continues from the values the previous call left
                // behind.
                RandomSequence destinationRandomSequence = null;

                var nextDocumentChangeLogId = 0;
                // Walking the key array rather than the dictionary keeps the output in a fixed
                // order, WebSites and then Files. First always finds a match here, because the
                // check above has already thrown for any missing key.
                foreach (SourceFolder sourceDocumentFolder in documentKeysToLookup.Select(x => sourceDocumentFoldersById.Values.First(f => f.Key == x)))
                {
                    TryAddFolderChange(sourceChangeLogSchemaName, sourceDocumentFolder.FolderId, folderRemapping, sourceDocumentFoldersById, migratedChangeLogs, ref destinationRandomSequence, ref nextDocumentChangeLogId);
                }

                return migratedChangeLogs.ToArray();
            }
            else if (sourceChangeLogSchemaName == ChangeLogSchemas.ComputerUsage.Schema.Name)
            {
                string[] wellKnownComputerUsageKeys = new[]
                {
                    ComputerUsageKeys.GetKeyHashFromKey(ComputerUsageKeys.Active),
                    ComputerUsageKeys.GetKeyHashFromKey(ComputerUsageKeys.Away),
                    ComputerUsageKeys.GetKeyHashFromKey(ComputerUsageKeys.SessionLocked),
                    ComputerUsageKeys.GetKeyHashFromKey(ComputerUsageKeys.PowerOff)
                };

                // ToDictionary throws if two returned groups share a GroupId.
                Dictionary<int, SourceGroup> sourceComputerUsageGroupsById = sourceReader.GetGroups(wellKnownComputerUsageKeys, cancellationToken).ToDictionary(x => x.GroupId);

                string[] computerUsageKeysNotFound = wellKnownComputerUsageKeys
                    .Where(x => !sourceComputerUsageGroupsById.Values.Any(g => g.Key == x)).Select(ComputerUsageKeys.GetDisplayKeyFromKeyHash)
                    .ToArray();
                if (computerUsageKeysNotFound.Any())
                    throw new Exception("ComputerUsageGroups not found in source database: " + string.Join(", ", computerUsageKeysNotFound) + StringResourceLoader.LookupString(13309));

                var migratedChangeLogs = new List<Change>();
                RandomSequence destinationRandomSequence = null;
                var nextActiveChangeLogId = 0;

                // Only the groups' folders that already have a folder mapping are looked up, and
                // the extra query is skipped when there are none.
                int[] sourceActivityFolderIds = sourceComputerUsageGroupsById.Values.Where(x => x.FolderId.HasValue).Select(x => x.FolderId.Value).Distinct().Where(x => folderRemapping.Keys.Contains(x)).ToArray();
                var activitySourceFoldersById = new Dictionary<int, SourceFolder>();
                if (sourceActivityFolderIds.Any())
                    activitySourceFoldersById.AddRange(sourceReader.GetFolders(sourceActivityFolderIds, cancellationToken).ToDictionary(x => x.FolderId));

                // As in the document branch, the changes follow the key order Active, Away,
                // SessionLocked, PowerOff, and all calls share the same ref sequence and counter.
                foreach (SourceGroup sourceGroup in wellKnownComputerUsageKeys.Select(x => sourceComputerUsageGroupsById.Values.First(g => g.Key == x))) {
                    MigrateComputerUsageActivitiesCommand.MigrateComputerUsageActivity(sourceChangeLogSchemaName, changeLogSchema, sourceGroup.GroupId, folderRemapping, groupRemapping, labelsList, sourceComputerUsageGroupsById, activitySourceFoldersById, migratedChangeLogs, groupKeyRemapping, ref destinationRandomSequence, ref nextActiveChangeLogId);
                }
                return migratedChangeLogs.ToArray();
            }

            return new Change[0];
        }
    }

    /// <summary>
    /// Builds changes for the folders of one source timeline. The sequence and starting id are
    /// passed by value, so any advance made in this method is not visible to the caller.
    /// </summary>
    private Change[] BuildFolderChanges(string sourceChangeLogSchemaName, int sourceTimelineId, Dictionary<int, int> folderColors, RandomSequence destinationRandomSequence, int nextTimesheetsChangeLogId, CancellationToken cancellationToken)
    {
        using (Logger.CreateScope(StringResourceLoader.LookupString(13289), null))
        {
            var sourceTimesheetCategories = sourceReader.GetFolders(sourceTimelineId, cancellationToken).ToArray();
            int[] sourceTimesheetCategoryIds = sourceTimesheetCategories.Select(x => x.FolderId).Distinct().Where(x => folderColors.ContainsKey(x)).ToArray();
            // Returns before building anything when none of the timeline's folders has an entry in
            // folderColors.
            if (!sourceTimesheetCategoryIds.Any())
                return new Change[0];

            var migratedChangeLogs = new List<Change>();
            foreach (SourceFolder sourceTimesheetCategory in sourceTimesheetCategories)
            {
                // Every folder on the timeline is passed in, but the lookup dictionary holds only
                // folders that have a folderColors entry. That dictionary is rebuilt on each pass
                // of the loop.
                TryAddFolderChange(sourceChangeLogSchemaName, sourceTimesheetCategory.FolderId, folderColors, sourceTimesheetCategories.Where(x => sourceTimesheetCategoryIds.Contains(x.FolderId)).ToDictionary(x => x.FolderId), migratedChangeLogs, ref destinationRandomSequence, ref nextTimesheetsChangeLogId);
            }

            return migratedChangeLogs.ToArray();
        }
    }

    #endregion private methods
}
