/*
 * Migrates recent searches, QuickBooks settings, general settings and tag sources from the shared
 * sourceReader into their target stores. Each method opens a logged operation, builds data from
 * the reader and saves it through a storage field, passing the cancellation token throughout. Tag
 * sources must be saved before their cache documents, because the cache needs the ids the store
 * assigns.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.StartupServices;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource;

internal partial class MigrationStartupService : IStartupService
{
    #region Private Methods

    private async Task MigrateRecentSearches(MigrationInfo migrationInfo, CancellationToken ct)
    {
        using (Logger.Operation(StringResourceLoader.LookupString(12737)))
        {
            Logger.Info(StringResourceLoader.LookupString(12732));
            var recentSearches = RecentSearchMapper.GetRecentSearches(sourceReader, migrationInfo, ct);
            // A null result means there is nothing to save, so the method returns early and the
            // using block still closes the logged operation.
            if (recentSearches == null)
                return;
            await recentSearchStorage.SaveAsync(recentSearches, ct).ConfigureAwait(false);
        }
    }

    private async Task MigrateQuickBooksSettings(CancellationToken ct)
    {
        using (Logger.Operation(StringResourceLoader.LookupString(12689)))
        {
            Logger.Info(StringResourceLoader.LookupString(12680));
            var quickBooksSettings = QuickBooksSettingsBuilder.BuildSettings(sourceReader, ct);
            if (quickBooksSettings == null)
                return;
            await quickBooksSettingsStorage.SaveAsync(quickBooksSettings, ct).ConfigureAwait(false);
        }
    }

    private async Task MigrateSettings(MigrationInfo migrationInfo, CancellationToken ct)
    {
        using (Logger.Operation(StringResourceLoader.LookupString(12649)))
        {
            Logger.Info(StringResourceLoader.LookupString(12638));
            var settings = new DynamicSettings();
            // Each step takes the settings by ref, so it may replace the instance. The source
            // values are copied first, then adjusted in order, and saved once at the end.
            CopySourceSettings(migrationInfo, ref settings, ct);
            FixSettingsTextStyle(ref settings, ct);
            FixSettingsMainWindowSizes(ref settings, ct);
            FixFirstDayOfTimeSheetWeekAndWeekOffset(ref settings, ct);
            UpdateSettingsVersion(ref settings, ct);
            ImportServerSettings(migrationInfo, ref settings, ct);
            await settingsStorage.Save(settings, ct).ConfigureAwait(false);
        }
    }

    private async Task MigrateTagSources(MigrationInfo migrationInfo, CancellationToken ct)
    {
        using (Logger.Operation(StringResourceLoader.LookupString(12596)))
        {
            Logger.Info(StringResourceLoader.LookupString(12603));
            var documents = TagSourceHelper.CreateTagSourceInstanceDocuments(sourceReader, migrationInfo, ct);
            // Maps each tag source's id from the source to the id the store assigns on save, for
            // example 7 to 42. Cache documents built below are remapped through it.
            var idMap = new Dictionary<int, int>();
            foreach (var document in documents)
            {
                var currentId = document.Item1;
                var tagSource = document.Item2;
                var savedTagSource = await tagSourceStorage.SaveAsync(tagSource, ct).ConfigureAwait(false);
                // Dictionary.Add throws ArgumentException if two documents carry the same source
                // id.
                idMap.Add(currentId, savedTagSource.TagSourceInstanceId);
            }

            var tagCombinations = TagSourceHelper.CreateTagSourceInstanceCacheDocuments(sourceReader, idMap, ct);
            foreach (var tagCombination in tagCombinations)
                await tagCombinationStorage.SaveTagCombinationListAsync(tagCombination, ct).ConfigureAwait(false);
        }
    }

    #endregion
}
