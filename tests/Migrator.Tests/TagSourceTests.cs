using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource;
using Mono.Data.Sqlite;
using Xunit;

// Job 13: tag source instances and their caches, read from a source built with example/source-schema.sql.
public class TagSourceTests : IDisposable
{
    private readonly string path = Path.Combine(Path.GetTempPath(), "tags-" + Guid.NewGuid().ToString("N") + ".sdf");
    private readonly CancellationToken ct = CancellationToken.None;

    public TagSourceTests()
    {
        Exec(File.ReadAllText(Schema()));
        // Server 2 is the one tags come from, so it is the primary server.
        Exec("insert into servers (data) values ('{\"ServerId\":1,\"Url\":\"http://one\"}'), ('{\"ServerId\":2,\"Url\":\"http://two\",\"SyncTagsFromServer\":true}')");
        Instance(1, "CalendarEventTagSource", "Kept server tags", "{\"ServerId\":2}");
        Instance(2, "BrowserUrlTagSource", "FreshBooks", "{\"EnableRounding\":true,\"RoundingPrecisionInMinutes\":15,\"GroupByOption\":1,\"ProjectModelItems\":[{\"ProjectId\":\"7\",\"Name\":\"P\"}]}");
        Instance(3, "CalendarEventTagSource", "Other server tags", "{\"ServerId\":1}");
        Instance(4, "Plain", "Plain", "{\"Value\":\"x\"}");
        Sync("FreshBooksDailyTimeEntryPerProject1", "{\"Date\":\"03/04/2024\",\"ProjectId\":\"7\",\"PluginOwnedTimeEntryIds\":[\"e1\"]}");
        Sync("FreshBooksDailyTimeEntryPerProject2", "{\"Date\":\"03/05/2024\",\"ProjectId\":\"7\",\"PluginOwnedTimeEntryIds\":[\"e2\",\"e3\"]}");
        Sync("TagSource.TagSourceInstanceDocumentCache1", "{\"TagSourceInstanceId\":1,\"Timestamp\":\"t1\",\"Tags\":[{\"Tags\":[\"a\",\"b\"],\"Notes\":\"n\"}]}");
        Sync("TagSource.TagSourceInstanceDocumentCache4", "{\"TagSourceInstanceId\":4,\"Timestamp\":\"t4\",\"Tags\":[{\"Tags\":[\"c\"]}]}");
    }

    public void Dispose() => File.Delete(path);

    private static string Schema([CallerFilePath] string file = "") => Path.Combine(Path.GetDirectoryName(file), "..", "..", "example", "source-schema.sql");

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

    private void Sync(string name, string json) => Exec("insert into SyncData (DataName, DataXml) values (@p0, @p1)", name, json);

    private void Instance(int id, string provider, string name, string settings) =>
        Sync("TagSource.TagSourceInstanceDocument" + id, Newtonsoft.Json.JsonConvert.SerializeObject(new
        {
            DocumentId = id, ServiceProviderId = provider, Name = name, StartingTags = new[] { "start" }, IsApprovedTagSource = true, SerializedSettings = settings
        }));

    private MigrationInfo Info()
    {
        var info = new MigrationInfo();
        info.SetPrimaryServer(2);
        return info;
    }

    [Fact]
    public void Job13_KeptInstancesAreRebuiltAndOnlyCachedOnesGetLists()
    {
        var reader = new SourceDatabaseReader(path, null);

        var documents = TagSourceHelper.CreateTagSourceInstanceDocuments(reader, Info(), ct);

        // The server-tag source of the non-primary server is dropped by its handler.
        Assert.Equal(new[] { 1, 2, 4 }, documents.Select(x => x.Item1).OrderBy(x => x));
        var serverTags = documents.Single(x => x.Item1 == 1).Item2;
        Assert.Equal("Kept server tags", serverTags.Name);
        Assert.Equal(new[] { "start" }, serverTags.StartingTags);
        Assert.Equal("", ((IDictionary<string, object>)serverTags.Settings)["ServerId"]);
        dynamic freshBooks = documents.Single(x => x.Item1 == 2).Item2.Settings;
        Assert.Equal(15L, (long)freshBooks.RoundingPrecisionInMinutes);
        Assert.Equal("7", (string)freshBooks.ProjectModelItems[0].ProjectId);
        Assert.Equal(2, ((ICollection<object>)freshBooks.Documents).Count);
        Assert.Equal("03/04/2024,7", (string)freshBooks.Documents[0].Index);
        Assert.Equal("x", (string)((dynamic)documents.Single(x => x.Item1 == 4).Item2.Settings).Value);

        // New ids 10, 20, 40: instance 2 has no cache and gets no list.
        var lists = TagSourceHelper.CreateTagSourceInstanceCacheDocuments(reader, new Dictionary<int, int> { { 1, 10 }, { 2, 20 }, { 4, 40 } }, ct);

        Assert.Equal(new[] { 10, 40 }, lists.Select(x => x.TagCombinationListId));
        Assert.Equal(new[] { "a", "b" }, lists[0].TagCombinations.Single().Tags);
        Assert.Equal("n", lists[0].TagCombinations.Single().Notes);
        Assert.Equal("t4", lists[1].CacheTimestamp);
    }

    /// <summary>
    /// The whole program: kept instances get new ids, lists are keyed by them, none for uncached ones.
    /// </summary>
    [Fact]
    public void Job13_MigrateSavesKeptInstancesAndTheirListsUnderNewIds()
    {
        var directory = Path.Combine(Path.GetTempPath(), "tags-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(directory);
        File.Copy(path, Path.Combine(directory, "ManicTime.sdf"));
        var args = new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Migrator.exe"), "allowautoupgrade", "SourceDataDirectory=" + directory, "DataDirectory=" + directory + "-data" };
        using (var process = Process.Start(new ProcessStartInfo("mono", string.Join(" ", args.Select(x => "\"" + x + "\""))) { UseShellExecute = false, RedirectStandardOutput = true }))
        {
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, output);
        }

        using (var connection = new SqliteConnection("Data Source=" + Path.Combine(directory, "ManicTimeCore.db")))
        using (var command = connection.CreateCommand())
        {
            connection.Open();
            command.CommandText = "select Type, [Key], Value from Documents where Type in ('TagSourceInstanceDocument', 'TagCombinationListDto') order by Type, Id";
            var rows = new List<string[]>();
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                    rows.Add(new[] { reader.GetString(0), reader.GetString(1), reader.GetString(2) });
            var instances = rows.Where(x => x[0] == "TagSourceInstanceDocument").ToDictionary(x => (string)Newtonsoft.Json.Linq.JObject.Parse(x[2])["Name"], x => x[1]);
            Assert.Equal(new[] { "Kept server tags", "FreshBooks", "Plain" }, instances.Keys);
            var lists = rows.Where(x => x[0] == "TagCombinationListDto").ToArray();
            Assert.Equal(new[] { instances["Kept server tags"], instances["Plain"] }, lists.Select(x => x[1]));
            Assert.Contains("\"t4\"", lists[1][2]);
        }
    }

    [Fact]
    public void ServerTagSourcesAreAllDroppedWithoutAPrimaryServer()
    {
        var documents = TagSourceHelper.CreateTagSourceInstanceDocuments(new SourceDatabaseReader(path, null), new MigrationInfo(), ct);

        Assert.Equal(new[] { 2, 4 }, documents.Select(x => x.Item1).OrderBy(x => x));
    }
}
