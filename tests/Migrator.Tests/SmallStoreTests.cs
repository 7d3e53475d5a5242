using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core;
using Mono.Data.Sqlite;
using Xunit;

// Jobs 7-11 and 14: each store's mapping read from a source built with example/source-schema.sql.
public class SmallStoreTests : IDisposable
{
    private readonly string path = Path.Combine(Path.GetTempPath(), "small-" + Guid.NewGuid().ToString("N") + ".sdf");
    private readonly CancellationToken ct = CancellationToken.None;

    public SmallStoreTests()
    {
        Exec(File.ReadAllText(Path.Combine(Path.GetDirectoryName(ThisFile()), "..", "..", "example", "source-schema.sql")));
    }

    private static string ThisFile([CallerFilePath] string file = null) => file;

    public void Dispose() => File.Delete(path);

    private void Exec(string sql, params object[] values)
    {
        using (var connection = new SqliteConnection("Data Source=" + path))
        using (var command = connection.CreateCommand())
        {
            connection.Open();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
                command.Parameters.Add(new SqliteParameter("@p" + i, values[i]));
            command.ExecuteNonQuery();
        }
    }

    private void State(string key, string json) => Exec("insert into StateVariables ([Key], Data) values (@p0, @p1)", key, json);

    private void Sync(string name, string json) => Exec("insert into SyncData (DataName, DataXml) values (@p0, @p1)", name, json);

    private SourceDatabaseReader Reader => new SourceDatabaseReader(path, null);

    private static MigrationInfo Info()
    {
        var info = new MigrationInfo();
        info.SourceTimelineIdToTargetTimelineMap[1] = new ViewTimeline { TimelineId = 11, TimelineKey = "key1", DisplayName = "Tags", SourceType = "#13165" };
        info.SourceTimelineIdToTargetTimelineMap[2] = new ViewTimeline { TimelineId = 12, TimelineKey = "key2", DisplayName = "Docs", SourceType = "#12550" };
        info.SourceTimelineIdToTargetTimelineMap[3] = new ViewTimeline { TimelineId = 13, TimelineKey = "key3", DisplayName = "Apps", SourceType = "other" };
        info.SystemTimelineIds[7] = "key7";
        return info;
    }

    [Fact]
    public void Job7_StatisticsGroupsSplitIntoGroupAndTopStatistics()
    {
        Exec("insert into Folders (Id, TimelineId, DisplayName, Color, [Key]) values (1, 1, 'F', 0, 'folder1')");
        Exec("insert into Groups (Id, TimelineId, DisplayName, Color, FolderId, [Key]) values (1, 1, 'A', 0, 1, 'group1'), (2, 1, 'B', 0, null, 'group2')");
        Exec("insert into StatisticsGroups (StatisticsGroupId, Name, DisplayOrder, StatisticsGroupType, GraphType, GroupBy) values (1, 'Work', 0, 1, 2, 3), (2, 'Top', 1, 2, null, 0)");
        Exec("insert into Statistics (StatisticsId, Name, Color, IsVisible, StatisticsType, StatisticsGroupId, TimelineId) values (10, 'Both', 5, 1, 'Group', 1, null), (20, 'Best', 6, 0, 'Top', 2, null)");
        Exec("insert into GroupStatistics (GroupStatisticsId, Operator) values (10, 'Or')");
        Exec("insert into GroupStatisticsGroup (GroupStatisticsGroupId, GroupStatisticsId, GroupId, FolderId) values (1, 10, 1, null), (2, 10, 2, null), (3, 10, null, 1)");
        Exec("insert into TopStatistics (TopStatisticsId, TopCount, TopType, FolderId) values (20, 5, '2', 1)");

        var groups = StatisticsMigrator.ConvertStatisticsGroups(Reader, ct);

        Assert.Equal(new[] { "Work", "Top" }, groups.Select(x => x.Name));
        Assert.Equal(2, groups[0].ChartType);
        var group = groups[0].Statistics.Single();
        Assert.Equal(new[] { "group1", "group2" }, group.GroupKeys.Select(x => x.Key));
        Assert.Equal(new[] { "folder1" }, group.FolderKeys);
        Assert.Equal("Or", group.Operator);
        Assert.Null(group.TopCount);
        var top = groups[1].Statistics.Single();
        Assert.Equal(5, top.TopCount);
        Assert.Equal(2, top.TopType);
        Assert.Equal("folder1", top.FolderKey);
        Assert.Null(top.GroupKeys);
    }

    [Fact]
    public void Job8_TimesheetsKeepRangeRoundingAndRemappedTimelines()
    {
        Exec("insert into TimeSheetAppearances (Data) values (@p0)",
            "{\"Name\":\"Week\",\"DateRangeViewSave\":{\"DateRangeType\":1,\"From\":3,\"To\":9},\"RoundViewSave\":{\"RoundingPrecision\":15,\"RoundingOption\":0},"
            + "\"ColumnsViewSave\":{\"ColumnTypes\":[1,3,5]},\"TimelineSelectViewSave\":{\"SelectedTimelines\":[\"1\",\"2\",\"3\",\"7/Remote\",\"8/Gone\",\"99\"]}}");
        Exec("insert into TimeSheetAppearances (Data) values (@p0)",
            "{\"Name\":\"All\",\"RoundViewSave\":{},\"ColumnsViewSave\":{\"ColumnTypes\":[]},\"TimelineSelectViewSave\":{\"SelectedTimelines\":[]}}");

        var timesheets = TimesheetMigrator.ConvertTimesheets(Reader, Info(), ct);

        Assert.Equal(1, timesheets[0].DateRangeType);
        Assert.Equal("3", timesheets[0].StartDate);
        Assert.Equal(15, timesheets[0].RoundingValue);
        Assert.Equal("1;3;5", timesheets[0].RoundingDays);
        // Each branch: 13165-type by system id, 12550-type by name, others by key, server path; unknown ones dropped.
        Assert.Equal("#1257011;#16112Docs;#12572key3;#12572key7#12568Remote", timesheets[0].Tags);
        Assert.Equal(-1, timesheets[1].DateRangeType);
        Assert.Null(timesheets[1].StartDate);
    }

    [Fact]
    public void Job9_LastTagsAreMappedAndMissingOnesGiveNull()
    {
        Assert.Null(LastTagMapper.GetLastActiveTag(Reader, ct));
        State("LastActiveTagController", "{\"Name\":\"Active\"}");
        State("LastStopwatchTag", "{\"Tags\":[\"a\"],\"Notes\":\"n\"}");
        State("LastTimerDurations", "{\"LastDurations\":{\"a\":\"00:25:00\",\"b\":\"00:05:00\"}}");
        Sync("LastPomodoroTag", "{\"WorkTypedJson\":\"w\",\"WorkTimerState\":\"1\",\"BreakTypedJson\":\"b\",\"BreakTimerState\":\"2\"}");

        Assert.Equal("Active", LastTagMapper.GetLastActiveTag(Reader, ct).Name);
        Assert.Equal("n", LastTagMapper.GetLastStopwatchTag(Reader, ct).Notes);
        var durations = LastTagMapper.GetLastTimerDurations(Reader, ct).DurationList;
        Assert.Equal(new[] { "a", "b" }, durations.Select(x => x.Key));
        Assert.Equal(TimeSpan.FromMinutes(25), durations[0].Value);
        var pomodoro = LastTagMapper.GetLastPomodoroTag(Reader, ct);
        Assert.Equal("w", pomodoro.WorkTag.TypedJson);
        Assert.Equal("2", pomodoro.BreakTag.TimerState);
    }

    [Fact]
    public void Job10_RecentSearchesFollowMigratedTimelines()
    {
        Assert.Null(RecentSearchMapper.GetRecentSearches(Reader, Info(), ct));
        Sync("RecentSearches", "{\"Searches\":[{\"SearchText\":\"x\",\"TimelineId\":1},{\"SearchText\":\"y\",\"TimelineId\":1},{\"SearchText\":\"z\",\"TimelineId\":42}]}");

        var searches = RecentSearchMapper.GetRecentSearches(Reader, Info(), ct).Searches;

        Assert.Equal(new[] { "x", "y" }, searches.Select(x => x.SearchText));
        Assert.All(searches, x => Assert.Equal("key1", x.TimelineKey));
    }

    [Fact]
    public void Job11_QuickBooksSettingsCopiedOrNullWhenAbsent()
    {
        Assert.Null(QuickBooksSettingsBuilder.BuildSettings(Reader, ct));
        Sync("QuickBooksExportSettings", "{\"JobItem\":\"job\",\"PayrollItemItem\":\"pay\",\"IsItemUnderJob\":true,\"Billable\":2}");

        var settings = QuickBooksSettingsBuilder.BuildSettings(Reader, ct);

        Assert.Equal("job", settings.CustomerField);
        Assert.Equal("pay", settings.PayrollItemField);
        Assert.True(settings.ProjectLevel);
        Assert.Equal(2, settings.ExportMode);
    }

    [Fact]
    public void Job14_TagShortcutsAndPinnedTags()
    {
        Assert.Null(PinnedTagMapper.GetPinnedTags(Reader, ct));
        Exec("insert into TagShortcuts (Data) values (@p0), (@p1)", "{\"TagGroups\":[\"a\"],\"Notes\":\"n\",\"Key\":\"q\"}", "{\"TagGroups\":[\"b\"],\"Key\":\"w\"}");
        State("TagShortcutsSerialized", "[{\"Tags\":[\"a\"],\"Notes\":\"\",\"IsBillable\":true,\"PinIndex\":0},{\"Tags\":[\"b\"],\"Notes\":\"note\",\"PinIndex\":1}]");

        var shortcuts = TagShortcutMigrator.ReadTagShortcuts(Reader, ct);
        var pinned = PinnedTagMapper.GetPinnedTags(Reader, ct);

        Assert.Equal(new[] { 'q', 'w' }, shortcuts.Select(x => x.Key));
        Assert.Equal(new[] { "a" }, shortcuts[0].Tags);
        Assert.Equal(new[] { "a", Finkit.ManicTime.Shared.Tags.Labels.TagLabels.Billable }, pinned[0].Tags);
        Assert.Null(pinned[0].Notes);
        Assert.Equal(new[] { "b" }, pinned[1].Tags);
        Assert.Equal("note", pinned[1].Notes);
    }
}
