/*
 * Each test gets a new source filled with four tag source instances, two FreshBooks time entries
 * and two instance caches. Each of these is stored as JSON in SyncData under a name that ends in a
 * number. Instance serializes one instance document from its arguments and stores it through Sync.
 * The first test migrates out of process and reads the target's instance and tag combination list
 * documents. The second test calls TagSourceHelper directly with the source reader and a
 * MigrationInfo.
 */
using System;
using System.Linq;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource;
using Newtonsoft.Json.Linq;
using Xunit;

// Tag source instances and their cached tag combinations.
public class TagSourceTests : IDisposable
{
    private readonly TestSource source = new TestSource();
    private readonly CancellationToken ct = CancellationToken.None;

    public TagSourceTests()
    {
        // The source is of product type 2: server tags recorded for it are kept, those for 1 dropped.
        source.Exec("insert into StateVariables ([Key], Data) values ('SettingsSerialized', '{\"ProductType\":2}')");
        // Instance ids 1 to 4 are the source document ids. Instance 1 is a server tag source for
        // product type 2, and instance 3 is one for product type 1.
        Instance(1, "CalendarEventTagSource", "Kept server tags", "{\"ServerId\":2,\"ProductType\":2}");
        Instance(2, "BrowserUrlTagSource", "FreshBooks", "{\"EnableRounding\":true,\"RoundingPrecisionInMinutes\":15,\"GroupByOption\":1,\"ProjectModelItems\":[{\"ProjectId\":\"7\",\"Name\":\"P\"}]}");
        Instance(3, "CalendarEventTagSource", "Other product's server tags", "{\"ServerId\":1,\"ProductType\":1}");
        Instance(4, "Plain", "Plain", "{\"Value\":\"x\"}");
        Sync("FreshBooksDailyTimeEntryPerProject1", "{\"Date\":\"03/04/2024\",\"ProjectId\":\"7\",\"PluginOwnedTimeEntryIds\":[\"e1\"]}");
        Sync("FreshBooksDailyTimeEntryPerProject2", "{\"Date\":\"03/05/2024\",\"ProjectId\":\"7\",\"PluginOwnedTimeEntryIds\":[\"e2\",\"e3\"]}");
        // Only instances 1 and 4 have caches, so only those two should get a tag combination list.
        Sync("TagSource.TagSourceInstanceDocumentCache1", "{\"TagSourceInstanceId\":1,\"Timestamp\":\"t1\",\"Tags\":[{\"Tags\":[\"a\",\"b\"],\"Notes\":\"n\"}]}");
        Sync("TagSource.TagSourceInstanceDocumentCache4", "{\"TagSourceInstanceId\":4,\"Timestamp\":\"t4\",\"Tags\":[{\"Tags\":[\"c\"]}]}");
    }

    public void Dispose() => source.Dispose();

    private void Sync(string name, string json) => source.Exec("insert into SyncData (DataName, DataXml) values (@p0, @p1)", name, json);

    private void Instance(int id, string provider, string name, string settings) =>
        Sync("TagSource.TagSourceInstanceDocument" + id, Newtonsoft.Json.JsonConvert.SerializeObject(new
        {
            DocumentId = id, ServiceProviderId = provider, Name = name, StartingTags = new[] { "start" }, IsApprovedTagSource = true, SerializedSettings = settings
        }));

    /// <summary>
    /// Kept instances are rebuilt and saved under new ids; only cached ones get a list, keyed by that id.
    /// </summary>
    [Fact]
    public void MigrateSavesKeptInstancesAndTheirCachedListsUnderNewIds()
    {
        source.Migrate();

        // Maps each migrated instance's Name to its new document key, in the order the instances
        // were written.
        var instances = source.Query("select [Key], Value from Documents where Type = 'TagSourceInstanceDocument' order by Id").ToDictionary(x => (string)JObject.Parse((string)x[1])["Name"], x => (string)x[0]);
        var settings = source.Documents("TagSourceInstanceDocument").ToDictionary(x => (string)x["Name"], x => x["Settings"]);
        var lists = source.Query("select [Key], Value from Documents where Type = 'TagCombinationListDto' order by Id");
        // The server-tag source of the other product type is dropped by its handler.
        Assert.Equal(new[] { "Kept server tags", "FreshBooks", "Plain" }, instances.Keys);
        Assert.Equal(new[] { "start" }, source.Documents("TagSourceInstanceDocument")[0]["StartingTags"].Select(x => (string)x));
        // The kept server tag source's ServerId comes out as an empty string.
        Assert.Equal("", (string)settings["Kept server tags"]["ServerId"]);
        Assert.Equal(15, (int)settings["FreshBooks"]["RoundingPrecisionInMinutes"]);
        Assert.Equal("7", (string)settings["FreshBooks"]["ProjectModelItems"][0]["ProjectId"]);
        Assert.Equal(2, settings["FreshBooks"]["Documents"].Count());
        Assert.Equal("03/04/2024,7", (string)settings["FreshBooks"]["Documents"][0]["Index"]);
        Assert.Equal("x", (string)settings["Plain"]["Value"]);
        // The lists are keyed by the new keys of the Kept server tags and Plain instances, in that
        // order. FreshBooks had no cache and gets no list.
        Assert.Equal(new[] { instances["Kept server tags"], instances["Plain"] }, lists.Select(x => (string)x[0]));
        var combination = JObject.Parse((string)lists[0][1])["TagCombinations"].Single();
        Assert.Equal(new[] { "a", "b" }, combination["Tags"].Select(x => (string)x));
        Assert.Equal("n", (string)combination["Notes"]);
        // The second list takes the Timestamp of instance 4's cache as its CacheTimestamp.
        Assert.Equal("t4", (string)JObject.Parse((string)lists[1][1])["CacheTimestamp"]);
    }

    [Fact]
    public void ServerTagSourcesAreKeptOnlyForTheMigrationsProductType()
    {
        // The source row says product type 2, but the MigrationInfo passed here says 1. The
        // expected result keeps instance 3 and drops instance 1, so the helper goes by the
        // MigrationInfo.
        var documents = TagSourceHelper.CreateTagSourceInstanceDocuments(source.Reader, new MigrationInfo { ProductType = 1 }, ct);

        Assert.Equal(new[] { 2, 3, 4 }, documents.Select(x => x.Item1).OrderBy(x => x));
    }
}
