/*
 * Runs the migrator once on a source seeded with rows for every small store (timelines, folders
 * and groups, statistics, timesheet views, last-tag state, sync data and tag shortcuts) and checks
 * the documents each store writes. The xUnit class fixture builds and migrates this source a
 * single time and hands it to every test, so the tests only read it; the last test uses its own
 * empty source instead.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

// The small stores, through one run of the program on a source holding data for each.
public class SmallStoreTests : IClassFixture<SmallStoreTests.Migrated>
{
    /// <summary>
    /// xUnit creates this once for the test class and disposes it after the last test, so its
    /// constructor is the single migration run.
    /// </summary>
    public sealed class Migrated : IDisposable
    {
        public readonly TestSource Source = new TestSource();

        public Migrated()
        {
            // Ids 1 and 2 carry the two source types the timesheet mapping treats apart, while 3
            // and 7 have none; timeline 7 is the one the "7/…" timesheet paths name, and "Apps" is
            // timeline 3's name.
            Timeline(1, "#13165", "Tags");
            Timeline(2, "#12550", "Docs");
            Timeline(3, null, "Apps");
            Timeline(7, null, "Server");
            // Folder 1 sits on timeline 3 with key folder1; group 1 belongs to it and group 2 has
            // no folder.
            Source.Exec("insert into Folders (Id, TimelineId, DisplayName, Color, [Key]) values (1, 3, 'F', 0, 'folder1')");
            Source.Exec("insert into Groups (Id, TimelineId, DisplayName, Color, FolderId, [Key]) values (1, 3, 'A', 0, 1, 'group1'), (2, 3, 'B', 0, null, 'group2')");
            // DisplayOrder 0 and 1 put Work before Top; Work's GraphType 2 is what the test reads
            // back as ChartType.
            Source.Exec("insert into StatisticsGroups (StatisticsGroupId, Name, DisplayOrder, StatisticsGroupType, GraphType, GroupBy) values (1, 'Work', 0, 1, 2, 3), (2, 'Top', 1, 2, null, 0)");
            // Statistic 10 matches the GroupStatistics row and 20 the TopStatistics row by shared
            // id; neither has a timeline, so both get no schema name.
            Source.Exec("insert into Statistics (StatisticsId, Name, Color, IsVisible, StatisticsType, StatisticsGroupId, TimelineId) values (10, 'Both', 5, 1, 'Group', 1, null), (20, 'Best', 6, 0, 'Top', 2, null)");
            Source.Exec("insert into GroupStatistics (GroupStatisticsId, Operator) values (10, 'Or')");
            // Two group members and one folder member, expected back as GroupKeys group1, group2
            // and FolderKeys folder1.
            Source.Exec("insert into GroupStatisticsGroup (GroupStatisticsGroupId, GroupStatisticsId, GroupId, FolderId) values (1, 10, 1, null), (2, 10, 2, null), (3, 10, null, 1)");
            // TopType is the text '2', which the migrator parses to 2; folder 1 resolves to
            // folder1.
            Source.Exec("insert into TopStatistics (TopStatisticsId, TopCount, TopType, FolderId) values (20, 5, '2', 1)");
            // The first view has a date range, rounding on, and selected timelines covering each
            // mapping case plus "8/Gone" and "99", which name no timeline; the second has no range
            // and a rounding option with rounding not enabled.
            Source.Exec("insert into TimeSheetAppearances (Data) values (@p0), (@p1)",
                "{\"Name\":\"Week\",\"DateRangeViewSave\":{\"DateRangeType\":1,\"From\":3,\"To\":9},\"RoundViewSave\":{\"EnableRounding\":true,\"RoundingPrecision\":15,\"RoundingOption\":1},"
                + "\"TimelineSelectViewSave\":{\"SelectedTimelines\":[\"1\",\"2\",\"3\",\"7/Remote\",\"7/Apps\",\"8/Gone\",\"99\"]}}",
                "{\"Name\":\"All\",\"RoundViewSave\":{\"RoundingOption\":2},\"TimelineSelectViewSave\":{\"SelectedTimelines\":[]}}");
            State("LastActiveTagController", "{\"Name\":\"Active\"}");
            State("LastStopwatchTag", "{\"Tags\":[\"a\"],\"Notes\":\"n\"}");
            State("LastTimerDurations", "{\"LastDurations\":{\"a\":\"00:25:00\",\"b\":\"00:05:00\"}}");
            Sync("LastPomodoroTag", "{\"WorkTypedJson\":\"w\",\"WorkTimerState\":\"1\",\"BreakTypedJson\":\"b\",\"BreakTimerState\":\"2\"}");
            // Search z points at timeline 42, which does not exist, so only x and y should
            // survive.
            Sync("RecentSearches", "{\"Searches\":[{\"SearchText\":\"x\",\"TimelineId\":1},{\"SearchText\":\"y\",\"TimelineId\":1},{\"SearchText\":\"z\",\"TimelineId\":42}]}");
            Sync("QuickBooksExportSettings", "{\"JobItem\":\"job\",\"ServiceItemItem\":\"item\",\"PayrollItemItem\":\"pay\",\"IsItemUnderJob\":true}");
            Source.Exec("insert into TagShortcuts (Data) values (@p0), (@p1)", "{\"TagGroups\":[\"a\"],\"Notes\":\"n\",\"Key\":\"q\"}", "{\"TagGroups\":[\"b\"],\"Key\":\"w\"}");
            // The first pinned entry is billable with empty notes; the second has notes and no
            // billable flag.
            State("TagShortcutsSerialized", "[{\"Tags\":[\"a\"],\"Notes\":\"\",\"IsBillable\":true,\"PinIndex\":0},{\"Tags\":[\"b\"],\"Notes\":\"note\",\"PinIndex\":1}]");
            Source.Migrate();
        }

        public void Dispose() => Source.Dispose();

        /// <summary>
        /// Every timeline has TypeName Applications; sourceType fills SourceTypeName, null for 3
        /// and 7.
        /// </summary>
        private void Timeline(int id, string sourceType, string name) =>
            Source.Exec("insert into Timelines (Id, TypeName, DisplayName, SourceTypeName) values (@p0, 'Applications', @p1, @p2)", id, name, sourceType);

        private void State(string key, string json) => Source.Exec("insert into StateVariables ([Key], Data) values (@p0, @p1)", key, json);

        private void Sync(string name, string json) => Source.Exec("insert into SyncData (DataName, DataXml) values (@p0, @p1)", name, json);
    }

    private readonly TestSource source;

    public SmallStoreTests(Migrated migrated)
    {
        source = migrated.Source;
    }

    /// <summary>
    /// Finds the migrated key through the ViewTimeline document holding the source id; Single
    /// throws if there is none or more than one.
    /// </summary>
    private string TimelineKey(int sourceId) => (string)source.Documents("ViewTimeline").Single(x => (int)x["TimelineId"] == sourceId)["TimelineKey"];

    [Fact]
    public void StatisticsGroupsSplitIntoGroupAndTopStatistics()
    {
        var groups = source.Documents("StatisticsGroupDto");

        // Order follows DisplayOrder, not insertion.
        Assert.Equal(new[] { "Work", "Top" }, groups.Select(x => (string)x["Name"]));
        Assert.Equal(2, (int)groups[0]["ChartType"]);
        var group = groups[0]["Statistics"].Single();
        Assert.Equal(new[] { "group1", "group2" }, group["GroupKeys"].Select(x => (string)x["Key"]));
        Assert.Equal(new[] { "folder1" }, group["FolderKeys"].Select(x => (string)x));
        Assert.Equal("Or", (string)group["Operator"]);
        // A group statistic carries no top fields, just as the top statistic below has a null
        // GroupKeys.
        Assert.Null((int?)group["TopCount"]);
        var top = groups[1]["Statistics"].Single();
        Assert.Equal(5, (int)top["TopCount"]);
        Assert.Equal(2, (int)top["TopType"]);
        Assert.Equal("folder1", (string)top["FolderKey"]);
        Assert.Equal(JTokenType.Null, top["GroupKeys"].Type);
    }

    [Fact]
    public void TimesheetsKeepRangeRoundingAndRemappedTimelines()
    {
        var timesheets = source.Documents("Timesheet");

        // StartDate comes back as "3", the source's From value written as text.
        Assert.Equal(1, (int)timesheets[0]["DateRangeType"]);
        Assert.Equal("3", (string)timesheets[0]["StartDate"]);
        Assert.Equal(15, (int)timesheets[0]["RoundingValue"]);
        Assert.Equal(1, (int)timesheets[0]["RoundingType"]);
        // Each branch: 13165-type by id, 12550-type by name, others by key, server path, a path naming a
        // known timeline in bare form; unknown ones dropped.
        Assert.Equal("#125701;#16112Docs;#12572" + TimelineKey(3) + ";#12572" + TimelineKey(7) + "#12568Remote;Apps", (string)timesheets[0]["Tags"]);
        // No DateRangeViewSave in the source gives -1 and a null StartDate.
        Assert.Equal(-1, (int)timesheets[1]["DateRangeType"]);
        Assert.Null((string)timesheets[1]["StartDate"]);
        // Rounding turned off is stored as -1, whatever option the source kept.
        Assert.Equal(-1, (int)timesheets[1]["RoundingType"]);
    }

    [Fact]
    public void LastTagsAreMapped()
    {
        Assert.Equal("Active", (string)source.Documents("LastActiveTagController").Single()["Name"]);
        Assert.Equal("n", (string)source.Documents("LastStopwatchTag").Single()["Notes"]);
        var durations = source.Documents("LastTimerDurations").Single()["DurationList"];
        // Keys keep the source dictionary's order a then b, and each value is written as TimeSpan
        // text.
        Assert.Equal(new[] { "a", "b" }, durations.Select(x => (string)x["Key"]));
        Assert.Equal(TimeSpan.FromMinutes(25), TimeSpan.Parse((string)durations[0]["Value"]));
        var pomodoro = source.Documents("LastPomodoroTag").Single();
        // The flat Work and Break fields of the source become nested WorkTag and BreakTag objects.
        Assert.Equal("w", (string)pomodoro["WorkTag"]["TypedJson"]);
        Assert.Equal("2", (string)pomodoro["BreakTag"]["TimerState"]);
    }

    [Fact]
    public void RecentSearchesFollowMigratedTimelines()
    {
        var searches = source.Documents("RecentSearches").Single()["Searches"];

        Assert.Equal(new[] { "x", "y" }, searches.Select(x => (string)x["SearchText"]));
        // Both remaining searches carry the target key of migrated timeline 1 in place of its
        // source id.
        Assert.All(searches, x => Assert.Equal(TimelineKey(1), (string)x["TimelineKey"]));
    }

    [Fact]
    public void QuickBooksSettingsCopied()
    {
        var settings = source.Documents("QuickBooksSettings").Single();

        // Fields are renamed: JobItem to ProjectField, ServiceItemItem to ServiceItemField,
        // PayrollItemItem to PayrollItemField, IsItemUnderJob to ProjectLevel.
        Assert.Equal("job", (string)settings["ProjectField"]);
        Assert.Equal("item", (string)settings["ServiceItemField"]);
        Assert.Equal("pay", (string)settings["PayrollItemField"]);
        Assert.True((bool)settings["ProjectLevel"]);
    }

    [Fact]
    public void TagShortcutsAndPinnedTagsAreCopied()
    {
        var shortcuts = source.Documents("TagShortcut");
        var pinned = source.Documents("PinnedTag");

        // Shortcuts keep row order, and TagGroups comes back as Tags.
        Assert.Equal(new[] { "q", "w" }, shortcuts.Select(x => (string)x["Key"]));
        Assert.Equal(new[] { "a" }, shortcuts[0]["Tags"].Select(x => (string)x));
        // IsBillable true appends the billable label after the tags, and empty notes become null;
        // the second entry, without the flag, keeps only its own tag.
        Assert.Equal(new[] { "a", Finkit.ManicTime.Shared.Tags.Labels.TagLabels.Billable }, pinned[0]["Tags"].Select(x => (string)x));
        Assert.Null((string)pinned[0]["Notes"]);
        Assert.Equal(new[] { "b" }, pinned[1]["Tags"].Select(x => (string)x));
        Assert.Equal("note", (string)pinned[1]["Notes"]);
    }

    [Fact]
    public void SourceWithoutThemWritesNoneOfTheseStores()
    {
        // A fresh source rather than the shared fixture, so none of the seeded rows can reach this
        // run.
        using (var empty = new TestSource())
        {
            empty.Migrate();

            // Reads the Documents table directly, so a document of any of the ten types would fail
            // the test.
            Assert.Empty(empty.Query("select Type from Documents where Type in ('StatisticsGroupDto', 'Timesheet', 'LastActiveTagController', 'LastStopwatchTag', "
                + "'LastTimerDurations', 'LastPomodoroTag', 'RecentSearches', 'QuickBooksSettings', 'TagShortcut', 'PinnedTag')"));
        }
    }
}
