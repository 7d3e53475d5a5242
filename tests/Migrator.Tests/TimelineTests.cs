/*
 * Builds timelines and activities in the source with positional inserts, migrates out of process
 * and inspects the result. It reads the ViewTimeline documents and the change logs stored under
 * each timeline's TimelineKey. Changes reads each Content blob from that key's Contents table in
 * Id order, decompresses it with ChangeLogDocument and flattens the blobs into one change
 * sequence. ComputerUsageGroups adds timeline 2 with one group and one activity for each of four
 * usage keys, and the last test shows that timeline 2 without those groups fails the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Shared;
using Newtonsoft.Json.Linq;
using Shared.Storage.Timelines.ChangeLogs;
using Xunit;

// Timelines and their activity data, through the program on a source built from
// example/source-schema.sql.
public class TimelineTests : IDisposable
{
    private readonly TestSource source = new TestSource();

    public void Dispose() => source.Dispose();

    private void Timeline(int id, string typeName, string sourceType, string address = null, string textData = null)
        => source.Exec("insert into Timelines values (@p0, @p1, @p2, @p0, null, @p3, @p4, 60, @p5)", id, typeName, "T" + id, sourceType, address, textData);

    /// <summary>
    /// The seconds of the start time are id % 60, so activity 101 starts at 09:00:41; ids that
    /// differ by less than 60 get distinct start times.
    /// </summary>
    private void Activity(int id, int timeline, int? group, int? groupList, string textData = null, int? folder = null, string key = null)
        => source.Exec("insert into Activities values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
            id, timeline, "A" + id, group, groupList, "2024-03-04T09:00:" + (id % 60).ToString("00") + "+01:00", "2024-03-04T10:00:00+01:00", textData, folder, key);

    private void ComputerUsageGroups()
    {
        Timeline(2, "ComputerUsage", null);
        string[] keys = { ComputerUsageKeys.Active, ComputerUsageKeys.Away, ComputerUsageKeys.SessionLocked, ComputerUsageKeys.PowerOff };
        for (int i = 0; i < keys.Length; i++)
        {
            // Groups 20 to 23 are stored with the key hash of each usage key, and each activity
            // uses the id and key of its group.
            source.Exec("insert into Groups (Id, TimelineId, DisplayName, [Key]) values (@p0, 2, @p1, @p2)", 20 + i, "U" + i, ComputerUsageKeys.GetKeyHashFromKey(keys[i]));
            Activity(20 + i, 2, 20 + i, null, key: ComputerUsageKeys.GetKeyHashFromKey(keys[i]));
        }
    }

    /// <summary>
    /// The key is placed inside the quoted table name, because each timeline's change log has its
    /// own Contents table.
    /// </summary>
    private Change[] Changes(string changeLogKey)
        => source.Query("select Content from \"Contents_" + changeLogKey + "\" order by Id").SelectMany(x => ChangeLogDocument.Decompress((byte[])x[0]).Changes).ToArray();

    [Fact]
    public void EverySourceTimelineButTheBadServerOneBecomesAViewTimeline()
    {
        Timeline(1, "Applications", null);
        Timeline(3, "Other", null);
        Timeline(4, "Calendar", "outlookcalendar", textData: "{\"CalendarName\":\"Work\",\"Store\":\"S\"}");
        Timeline(5, "Places", "moves", textData: "{\"UserName\":\"u\",\"Owner\":\"o\"}");
        Timeline(6, "Calendar", "googlecalendar", textData: "{\"CalendarId\":\"cal-1\",\"CalendarName\":\"G\",\"Login\":\"me\"}");
        Timeline(7, "Calls", "skypecalls");
        Timeline(8, "Remote", "server", "3:parent:x:y");
        Timeline(9, "Remote", "server", "3:parent");
        Timeline(10, "Calls", "exchangeconversationhistorycalls", textData: "{\"ConnectionSource\":\"c\",\"DisplayName\":\"d\"}");
        Timeline(11, "Calendar", "exchangecalendar", textData: "{\"PersonalFolderName\":\"p\",\"ConnectionSource\":\"c\",\"DisplayName\":\"d\",\"Owner\":\"o\"}");
        Timeline(12, "Tags", "autotag", textData: "{\"TextData\":\"t\",\"TagsJson\":\"[]\",\"ApplyToUnknownDays\":2}");
        // Timeline 13 repeats timeline 6's CalendarId. Neither it nor server timeline 9, whose
        // address has two parts where timeline 8's has four, is in the expected list below.
        Timeline(13, "Calendar", "googlecalendar", textData: "{\"CalendarId\":\"cal-1\"}");

        source.Migrate();

        JObject[] views = source.Documents("ViewTimeline");
        Assert.Equal(new[] { 1, 3, 4, 5, 6, 7, 8, 10, 11, 12 }, views.Select(x => (int)x["TimelineId"]).OrderBy(x => x));
        JObject application = views.Single(x => (int)x["TimelineId"] == 1);
        // Timeline 1 keeps its type name as SchemaName, "T1" as DisplayName, its id 1 as
        // DisplayOrder and 60 as UpdateInterval.
        Assert.Equal(("Applications", "T1", 1, 60), ((string)application["SchemaName"], (string)application["DisplayName"], (int)application["DisplayOrder"], (int)application["UpdateInterval"]));
        Assert.Equal("Work", (string)views.Single(x => (int)x["TimelineId"] == 4)["Properties"][Ids.Properties.OutlookCalendarCalendarName]);
        // The Google calendar timeline is keyed by its CalendarId, and a change log document
        // exists under that same key.
        Assert.Equal("cal-1", (string)views.Single(x => (int)x["TimelineId"] == 6)["TimelineKey"]);
        Assert.Contains(source.Documents("ChangeLogDto"), x => (string)x["Key"] == "cal-1");
        Assert.Equal(Ids.Timeline.SkypeCalls, (string)views.Single(x => (int)x["TimelineId"] == 7)["SchemaName"]);
        JObject server = views.Single(x => (int)x["TimelineId"] == 8);
        // The address "3:parent:x:y" gives the key "parent" and the SourceAddress "Other:parent".
        Assert.Equal(("parent", "Other:parent"), ((string)server["TimelineKey"], (string)server["SourceAddress"]));
        Assert.Equal(2, (int)views.Single(x => (int)x["TimelineId"] == 12)["Properties"][Ids.Properties.AutoTagTimelineApplyToDays]);
    }

    [Fact]
    public void ActivityDataBecomesRemappedChangesInCompressedDocuments()
    {
        Timeline(1, "Applications", null);
        source.Exec("insert into Folders values (1, 1, 'F1', 5, 'f1'), (2, 1, 'F2', 6, 'f2')");
        source.Exec("insert into Groups (Id, TimelineId, DisplayName, FolderId, [Key]) values (1, 1, 'G1', 1, 'g1'), (2, 1, 'G2', 2, 'g2'), (3, 1, 'G3', 1, 'g3')");
        // Group lists 10 and 11 both hold groups 1 and 2.
        source.Exec("insert into GroupListMembers values (10, 1, 0), (10, 2, 1), (11, 1, 0), (11, 2, 1)");
        Activity(101, 1, 1, null);
        Activity(102, 1, 2, null);
        Activity(103, 1, 3, 10);
        Activity(104, 1, 1, 11);
        Activity(105, 1, 2, null, "E" + TripleDesCipher.Encrypt("<TextData><TextDataValue Name=\"Related_Text\">101</TextDataValue></TextData>"));
        ComputerUsageGroups();
        Timeline(3, "Documents", null);
        source.Exec("insert into Folders values (30, 3, 'Web', 0, @p0), (31, 3, 'Files', 0, @p1)", DocumentFolderKeys.GetKeyHashFromKey(DocumentFolderKeys.WebSites), DocumentFolderKeys.GetKeyHashFromKey(DocumentFolderKeys.Files));
        Activity(30, 3, null, null, folder: 30, key: DocumentFolderKeys.GetKeyHashFromKey(DocumentFolderKeys.WebSites));
        Activity(31, 3, null, null, folder: 31, key: DocumentFolderKeys.GetKeyHashFromKey(DocumentFolderKeys.Files));

        source.Migrate();

        Dictionary<int, string> keys = source.Documents("ViewTimeline").ToDictionary(x => (int)x["TimelineId"], x => (string)x["TimelineKey"]);
        Change[] application = Changes(keys[1]);
        // Folders come first, and each group or list appears just before the first activity that
        // uses it. Folder 1 and folder 2 get value numbers 1 and 2. Group 1 gets 3 and activity
        // 101 gets 4. Group 2 gets 5 and activity 102 gets 6. Group 3 gets 7, the list gets 8 and
        // activity 103 gets 9. Activity 104 gets 10 and activity 105 gets 11. Lists 10 and 11 have
        // the same members, so they yield only one GroupList.
        Assert.Equal(new[] { "Folder", "Folder", "Group", "Activity", "Group", "Activity", "Group", "GroupList", "Activity", "Activity", "Activity" }, application.Select(x => x.EntityType));
        Assert.Equal(Enumerable.Range(1, 11), application.Select(x => x.ValueNo));
        // The list refers to groups 1 and 2 by their new value numbers, 3 and 5.
        Assert.Equal(new long[] { 3, 5 }, application[7].Values["GroupValueNos"] is JArray nos ? nos.Select(x => (long)x) : null);
        // Activity 104 uses list 11, which is remapped to the single GroupList's value number, 8.
        Assert.Equal(8L, application[9].Values["GroupListValueNo"]);
        // The encrypted text data names activity 101 as Related_Text, and it is remapped to that
        // activity's value number, 4.
        Assert.Equal(4L, application[10].Values["Related_Text"]);
        // On the computer usage timeline all four groups come before the four activities.
        Assert.Equal(new[] { "Group", "Group", "Group", "Group", "Activity", "Activity", "Activity", "Activity" }, Changes(keys[2]).Select(x => x.EntityType));
        // The documents timeline yields its two folders and then its two activities, with no
        // groups.
        Assert.Equal(new[] { "Folder", "Folder", "Activity", "Activity" }, Changes(keys[3]).Select(x => x.EntityType));
    }

    [Fact]
    public void MissingComputerUsageGroupsStopTheRunWithBuildChangesError()
    {
        // A ComputerUsage timeline with none of the four usage groups must fail the run.
        Timeline(2, "ComputerUsage", null);

        var run = TestSource.Run(source.Arguments);

        Assert.NotEqual(0, run.Item1);
        Assert.Contains("ComputerUsageGroups not found in source database", run.Item2 + run.Item3);
        // The failed run leaves no target file in the source folder.
        Assert.False(File.Exists(source.TargetPath));
    }
}
