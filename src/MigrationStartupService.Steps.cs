/*
 * Runs the migration steps of the startup service in a fixed order, with MigrateAsync awaiting
 * each step before starting the next. The statistics, timesheet and last-tag steps follow the same
 * pattern. Each opens a scope from DisposableFactory keyed by a looked-up string and logs an info
 * message. It then reads and converts data through the shared sourceReader field and writes the
 * results to its own target field. All steps receive the same cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using Oblatix.ManicTime.Shared.StartupServices;
using Shared.Storage.Timesheets;

internal partial class MigrationStartupService : IStartupService
{
    /// <summary>
    /// Runs the migration steps one after another; each step finishes before the next starts,
    /// and an exception from any step stops the rest from running.
    /// </summary>
    private async Task MigrateAsync(
      MigrationInfo info,
      CancellationToken cancellation)
    {
        // Only some steps take MigrationInfo. ConfigureAwait(false) lets each continuation run
        // without returning to the caller's synchronization context.
        await MigrateTimelinesAsync(info, cancellation).ConfigureAwait(false);
        await MigrateChangeLogAsync(cancellation).ConfigureAwait(false);
        await MigrateStatisticsAsync(cancellation).ConfigureAwait(false);
        await MigrateTimesheetsAsync(info, cancellation).ConfigureAwait(false);
        await MigrateLastTagsAsync(cancellation).ConfigureAwait(false);
        await MigrateRecentSearches(info, cancellation).ConfigureAwait(false);
        await MigrateQuickBooksSettings(cancellation).ConfigureAwait(false);
        await MigrateSettings(info, cancellation).ConfigureAwait(false);
        await MigrateTagSources(info, cancellation).ConfigureAwait(false);
        await MigrateTagShortcutsAndPinnedTags(cancellation).ConfigureAwait(false);
    }

    private async Task MigrateStatisticsAsync(CancellationToken cancellation)
    {
        // The scope is disposed when the block ends, even if a save throws, so it covers both the
        // conversion and every save.
        using (DisposableFactory.Create(StringResourceLoader.LookupString(12340), null))
        {
            Logger.Info(LogMessage.Create(StringResourceLoader.LookupString(12347)));
            // Conversion is synchronous and builds the whole array before any save starts. Groups
            // are then saved one at a time in array order, so an empty array saves nothing.
            StatisticsGroupDto[] groups = StatisticsMigrator.ConvertStatisticsGroups(sourceReader, cancellation);
            foreach (StatisticsGroupDto group in groups)
                await statisticsTarget.SaveAsync(group, cancellation).ConfigureAwait(false);
        }
    }

    private async Task MigrateTimesheetsAsync(
      MigrationInfo info,
      CancellationToken cancellation)
    {
        using (DisposableFactory.Create(StringResourceLoader.LookupString(12307), null))
        {
            Logger.Info(LogMessage.Create(StringResourceLoader.LookupString(12289)));
            // Unlike the statistics conversion, the timesheet conversion also receives info. Saves
            // run in array order, each awaited before the next.
            Timesheet[] timesheets = TimesheetMigrator.ConvertTimesheets(sourceReader, info, cancellation);
            foreach (Timesheet timesheet in timesheets)
                await timesheetTarget.SaveAsync(timesheet, cancellation).ConfigureAwait(false);
        }
    }

    private async Task MigrateLastTagsAsync(CancellationToken cancellation)
    {
        using (DisposableFactory.Create(StringResourceLoader.LookupString(12793), null))
        {
            Logger.Info(LogMessage.Create(StringResourceLoader.LookupString(12776)));

            // Each of the four last-tag values is looked up and saved on its own. A null result
            // skips only that update, so a source with none of them writes nothing.
            LastActiveTagController lastActiveTag = LastTagMapper.GetLastActiveTag(sourceReader, cancellation);
            if (lastActiveTag != null)
                await activeTagTarget.UpdateLastActiveTagControllerAsync(lastActiveTag, cancellation).ConfigureAwait(false);

            LastStopwatchTag lastStopwatchTag = LastTagMapper.GetLastStopwatchTag(sourceReader, cancellation);
            if (lastStopwatchTag != null)
                await activeTagTarget.UpdateLastStopwatchTagAsync(lastStopwatchTag, cancellation).ConfigureAwait(false);

            LastTimerDurations lastTimerDurations = LastTagMapper.GetLastTimerDurations(sourceReader, cancellation);
            if (lastTimerDurations != null)
                await activeTagTarget.UpdateLastTimerDurationsAsync(lastTimerDurations, cancellation).ConfigureAwait(false);

            // The lookups and updates alternate in sequence, so if an earlier update throws, the
            // later lookups never run.
            LastPomodoroTag lastPomodoroTag = LastTagMapper.GetLastPomodoroTag(sourceReader, cancellation);
            if (lastPomodoroTag != null)
                await activeTagTarget.UpdateLastPomodoroTagAsync(lastPomodoroTag, cancellation).ConfigureAwait(false);
        }
    }
}
