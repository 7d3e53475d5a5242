using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Shared;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;
using Shared.Storage.Timelines.ChangeLogs;
using Xunit;

// Jobs 5 and 6: timelines and their activity data, through the program on a source built from
// example/source-schema.sql.
public class TimelineTests : IDisposable
{
    private readonly string directory = Path.Combine(Path.GetTempPath(), "timelines-" + Guid.NewGuid().ToString("N"));
    private string Source => Path.Combine(directory, "source.db");

    public TimelineTests()
    {
        Directory.CreateDirectory(directory);
        Exec(Source, File.ReadAllText(Path.Combine(Root(), "..", "..", "example", "source-schema.sql")));
    }

    private static string Root([CallerFilePath] string file = null) => Path.GetDirectoryName(file);

    public void Dispose() => Directory.Delete(directory, true);

    private static void Exec(string path, string sql, params object[] values)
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

    private static List<object[]> Query(string path, string sql)
    {
        var rows = new List<object[]>();
        using (var connection = new SqliteConnection("Data Source=" + path))
        using (var command = connection.CreateCommand())
        {
            connection.Open();
            command.CommandText = sql;
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
        }
        return rows;
    }

    private void Timeline(int id, string typeName, string sourceType, string address = null, string textData = null)
        => Exec(Source, "insert into Timelines values (@p0, @p1, @p2, @p0, null, @p3, @p4, 60, @p5)", id, typeName, "T" + id, sourceType, address, textData);

    private void Activity(int id, int timeline, int? group, int? groupList, string textData = null, int? folder = null, string key = null)
        => Exec(Source, "insert into Activities values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
            id, timeline, "A" + id, group, groupList, "2024-03-04T09:00:" + (id % 60).ToString("00") + "+01:00", "2024-03-04T10:00:00+01:00", textData, folder, key);

    private void ComputerUsageGroups()
    {
        Timeline(2, "ComputerUsage", null);
        string[] keys = { ComputerUsageKeys.Active, ComputerUsageKeys.Away, ComputerUsageKeys.SessionLocked, ComputerUsageKeys.PowerOff };
        for (int i = 0; i < keys.Length; i++)
        {
            Exec(Source, "insert into Groups (Id, TimelineId, DisplayName, [Key]) values (@p0, 2, @p1, @p2)", 20 + i, "U" + i, ComputerUsageKeys.GetKeyHashFromKey(keys[i]));
            Activity(20 + i, 2, 20 + i, null, key: ComputerUsageKeys.GetKeyHashFromKey(keys[i]));
        }
    }

    private Tuple<int, string> Run()
    {
        string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Migrator.exe");
        var info = new ProcessStartInfo("mono", $"\"{exe}\" allowautoupgrade \"SourceDataDirectory={directory}\" \"DataDirectory={Path.Combine(directory, "data")}\" TrackedDataDatabasePath=source.db")
        { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        using (Process process = Process.Start(info))
        {
            var error = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return Tuple.Create(process.ExitCode, output + error.Result);
        }
    }

    private string Target => Directory.GetFiles(directory, "*Core.db").Single();

    private JObject[] Documents(string typeName)
        => Query(Target, "select Value from Documents where Type = '" + typeName + "'").Select(x => JObject.Parse((string)x[0])).ToArray();

    private Change[] Changes(string changeLogKey)
        => Query(Target, "select Content from \"Contents_" + changeLogKey + "\" order by Id").SelectMany(x => ChangeLogDocument.Decompress((byte[])x[0]).Changes).ToArray();

    [Fact]
    public void Job5_EverySourceTimelineButTheBadServerOneBecomesAViewTimeline()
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

        Tuple<int, string> run = Run();

        Assert.True(run.Item1 == 0, run.Item2);
        JObject[] views = Documents("ViewTimeline");
        Assert.Equal(new[] { 1, 3, 4, 5, 6, 7, 8, 10, 11, 12 }, views.Select(x => (int)x["TimelineId"]).OrderBy(x => x));
        JObject application = views.Single(x => (int)x["TimelineId"] == 1);
        Assert.Equal(("Applications", "T1", 1, 60), ((string)application["SchemaName"], (string)application["DisplayName"], (int)application["DisplayOrder"], (int)application["UpdateInterval"]));
        Assert.Equal("Work", (string)views.Single(x => (int)x["TimelineId"] == 4)["Properties"][Ids.Properties.OutlookCalendarCalendarName]);
        Assert.Equal("cal-1", (string)views.Single(x => (int)x["TimelineId"] == 6)["TimelineKey"]);
        Assert.Equal(Ids.Timeline.SkypeCalls, (string)views.Single(x => (int)x["TimelineId"] == 7)["SchemaName"]);
        JObject server = views.Single(x => (int)x["TimelineId"] == 8);
        Assert.Equal(("parent", "Other:parent"), ((string)server["TimelineKey"], (string)server["SourceAddress"]));
        Assert.Equal(2, (int)views.Single(x => (int)x["TimelineId"] == 12)["Properties"][Ids.Properties.AutoTagTimelineApplyToDays]);
    }

    [Fact]
    public void Job6_ActivityDataBecomesRemappedChangesInCompressedDocuments()
    {
        Timeline(1, "Applications", null);
        Exec(Source, "insert into Folders values (1, 1, 'F1', 5, 'f1'), (2, 1, 'F2', 6, 'f2')");
        Exec(Source, "insert into Groups (Id, TimelineId, DisplayName, FolderId, [Key]) values (1, 1, 'G1', 1, 'g1'), (2, 1, 'G2', 2, 'g2'), (3, 1, 'G3', 1, 'g3')");
        Exec(Source, "insert into GroupListMembers values (10, 1, 0), (10, 2, 1), (11, 1, 0), (11, 2, 1)");
        Activity(101, 1, 1, null);
        Activity(102, 1, 2, null);
        Activity(103, 1, 3, 10);
        Activity(104, 1, 1, 11);
        Activity(105, 1, 2, null, "E" + TripleDesCipher.Encrypt("<TextData><TextDataValue Name=\"Related_Text\">101</TextDataValue></TextData>"));
        ComputerUsageGroups();
        Timeline(3, "Documents", null);
        Exec(Source, "insert into Folders values (30, 3, 'Web', 0, @p0), (31, 3, 'Files', 0, @p1)", DocumentFolderKeys.GetKeyHashFromKey(DocumentFolderKeys.WebSites), DocumentFolderKeys.GetKeyHashFromKey(DocumentFolderKeys.Files));
        Activity(30, 3, null, null, folder: 30, key: DocumentFolderKeys.GetKeyHashFromKey(DocumentFolderKeys.WebSites));
        Activity(31, 3, null, null, folder: 31, key: DocumentFolderKeys.GetKeyHashFromKey(DocumentFolderKeys.Files));

        Tuple<int, string> run = Run();

        Assert.True(run.Item1 == 0, run.Item2);
        Dictionary<int, string> keys = Documents("ViewTimeline").ToDictionary(x => (int)x["TimelineId"], x => (string)x["TimelineKey"]);
        Change[] application = Changes(keys[1]);
        Assert.Equal(new[] { "Folder", "Folder", "Group", "Activity", "Group", "Activity", "Group", "GroupList", "Activity", "Activity", "Activity" }, application.Select(x => x.EntityType));
        Assert.Equal(Enumerable.Range(1, 11), application.Select(x => x.ValueNo));
        Assert.Equal(new long[] { 3, 5 }, application[7].Values["GroupValueNos"] is JArray nos ? nos.Select(x => (long)x) : null);
        Assert.Equal(8L, application[9].Values["GroupListValueNo"]);
        Assert.Equal(4L, application[10].Values["Related_Text"]);
        Assert.Equal(new[] { "Group", "Group", "Group", "Group", "Activity", "Activity", "Activity", "Activity" }, Changes(keys[2]).Select(x => x.EntityType));
        Assert.Equal(new[] { "Folder", "Folder", "Activity", "Activity" }, Changes(keys[3]).Select(x => x.EntityType));
    }

    [Fact]
    public void MissingComputerUsageGroupsStopTheRunWithBuildChangesError()
    {
        Timeline(2, "ComputerUsage", null);

        Tuple<int, string> run = Run();

        Assert.NotEqual(0, run.Item1);
        Assert.Contains("ComputerUsageGroups not found in source database", run.Item2);
        Assert.Empty(Directory.GetFiles(directory, "*Core.db"));
    }

    [Fact]
    public void ChangeLogDocumentCompressesAndDecompresses()
    {
        var values = new EntityValues { ["Name"] = "x" };
        var document = new ChangeLogDocument { Changes = new[] { new Change(((RandomSequence)null).Next(), EntityTypes.Folder, 1, values) } };

        byte[] compressed = document.Compress();
        Change change = ChangeLogDocument.Decompress(compressed).Changes.Single();

        Assert.Equal((1, "Folder", 1, "x"), (change.ChangeLogId, change.EntityType, change.ValueNo, (string)change.Values["Name"]));
        Assert.Equal(new byte[] { 0x1f, 0x8b }, compressed.Take(2));
    }
}
