/*
 * Reads the source timesheets and converts each one into a Timesheet. Each conversion copies the
 * date range, rounding settings and name. It also rewrites every selected timeline reference into
 * a new identifier, using the lookup tables in MigrationInfo. A reference is first tried as a
 * "systemId/name" path and then as a bare numeric timeline id. A reference that fits neither form
 * is left out of the Tags string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Shared.Storage.Timesheets;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core;

internal static class TimesheetMigrator
{
    public static Timesheet[] ConvertTimesheets(SourceDatabaseReader sourceDatabaseReader, MigrationInfo migrationInfo, CancellationToken cancellationToken)
    {
        return sourceDatabaseReader.GetTimesheets(cancellationToken)
            .Select(sourceTimeSheet => Migrate(sourceTimeSheet, migrationInfo))
            .ToArray();
    }

    private static Timesheet Migrate(SourceTimeSheet sourceTimeSheet, MigrationInfo migrationInfo)
    {
        var target = new Timesheet();

        SourceDateRangeViewSave dateRange = sourceTimeSheet.DateRangeViewSave;

        // With no saved date range, the type becomes -1 and both dates stay null.
        target.DateRangeType = (int?) dateRange?.DateRangeType ?? -1;

        target.StartDate = dateRange?.From.ToString();
        target.EndDate = dateRange?.To.ToString();

        // Disabled rounding is stored as a type of -1. The precision is still copied, so
        // RoundingValue can be set while rounding is off.
        target.RoundingType = sourceTimeSheet.RoundViewSave.EnableRounding ? (int) sourceTimeSheet.RoundViewSave.RoundingOption : -1;
        target.RoundingValue = sourceTimeSheet.RoundViewSave.RoundingPrecision;
        // Converted ids are joined with ';'. For example, ["3/Work", "7", "x"] gives two entries
        // at most, because "x" is neither a path nor a number and is dropped.
        target.Tags = string.Join(";", GetIds(sourceTimeSheet.TimelineSelectViewSave.SelectedTimelines, migrationInfo));

        target.Name = sourceTimeSheet.Name;
        target.NameTranslationKey = sourceTimeSheet.NameTranslationKey;
        target.IsDeleted = false;

        return target;
    }

    private static IEnumerable<string> GetIds(string[] items, MigrationInfo migrationInfo)
    {
        foreach (string name in items)
        {
            // The || makes the id form run only when the path form fails. Both calls write the
            // same newId variable.
            if (TryMigratePath(name, migrationInfo, out string newId) || TryMigrateId(name, migrationInfo, out newId))
            {
                yield return newId;
            }
        }
    }

    private static bool TryMigratePath(string path, MigrationInfo migrationInfo, out string newPath)
    {
        newPath = null;

        if (!path.Contains('/'))
        {
            return false;
        }

        string[] items = path.Split('/');
        // Only one '/' is allowed. "1/a/b" fails here, and TryMigrateId then rejects it because it
        // doesn't parse as a number.
        if (items.Length != 2)
        {
            return false;
        }

        if (!Int32.TryParse(items[0], out int currentSystemId))
        {
            return false;
        }

        // The numeric part must be a known system id. Otherwise the whole reference is rejected.
        if (!migrationInfo.SystemTimelineIds.TryGetValue(currentSystemId, out string systemTimelineId))
        {
            return false;
        }

        string timelineName = items[1];
        newPath = timelineName;

        // A name that already matches a known timeline is kept in bare form.
        if (migrationInfo.Timelines.Values.Any(x => x.DisplayName == timelineName))
        {
            return true;
        }

        // A full path is built as prefix + system timeline id + separator + name. For example,
        // "3/Work" with SystemTimelineIds[3] = "S" becomes prefix + "S" + separator + "Work".
        newPath = StringResourceLoader.LookupString(12572) + systemTimelineId + StringResourceLoader.LookupString(12568) + newPath;
        return true;
    }

    private static bool TryMigrateId(string path, MigrationInfo migrationInfo, out string newPath)
    {
        newPath = null;

        // The whole string must parse as an integer that is a key in Timelines, so "3/Work" or an
        // unknown id returns false.
        if (!Int32.TryParse(path, out int currentSystemID) || !migrationInfo.Timelines.ContainsKey(currentSystemID))
        {
            return false;
        }

        ViewTimeline viewTimeline = migrationInfo.Timelines[currentSystemID];

        // The prefix depends on the timeline type: one type keys by TimelineId, another by
        // DisplayName, and every other type by TimelineKey.
        if (viewTimeline.SourceType == StringResourceLoader.LookupString(13165))
        {
            newPath = StringResourceLoader.LookupString(12570) + viewTimeline.TimelineId;
        }
        else if (viewTimeline.SourceType == StringResourceLoader.LookupString(12550))
        {
            newPath = StringResourceLoader.LookupString(16112) + viewTimeline.DisplayName;
        }
        else
        {
            newPath = StringResourceLoader.LookupString(12572) + viewTimeline.TimelineKey;
        }

        return true;
    }
}
