/*
 * Tests the source reader layer: one test decodes stored text data with an empty activity-id map,
 * the other seeds a fresh source and checks how the folder, group-list and activity readers filter
 * and order rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using Xunit;

public class SourceReaderTests
{
    // <TextData> with RelatedActivity_Text = 2 and Title_Text = Report.docx, TripleDES-encrypted
    // and base64-encoded behind one marker character, as the source stores it.
    const string EncryptedTextData = "E" +
        "u2sHy9kBZ8n8fJ6e9ncLgWzNzTZr+EnT0ot76K8QJhOwNPKfzj2q98OP4p6WO4OuWPdJ+klVSMdRodc1iAoD" +
        "D/Yuj4ktfEgGe6ZmFcIooVa5GYXZtYSq9lRcpiJXrLZfus39QcnzjqTXaxXmP2UQ4ZWwVc7Uj7af15gZ8KhPumjM" +
        "OdTtLwLmh5FjtkfMe8sR";

    [Fact]
    public void ActivityIdWithoutMappingIsDropped()
    {
        // With no mapping for the related activity id, that value is dropped and only the title
        // remains.
        var values = SourceEntityTextDataHelper.GetMappedValuesFromTextData(EncryptedTextData, new Dictionary<int, int>());

        Assert.Equal(new object[] { "Report.docx" }, values.Select(x => x.Value).ToArray());
    }

    [Fact]
    public void ReadersFilterAndOrderTheirRows()
    {
        using (var source = new TestSource())
        {
            source.Exec(@"
insert into Folders values (1, 1, 'Web', 0, null), (2, 1, 'Files', 0, null);
insert into Activities values (1, 1, 'a', null, null, '2024-03-04T09:00:00+01:00', '2024-03-04T10:00:00+01:00', null, 2, 'k2'),
    (2, 1, 'b', 3, null, '2024-03-04T11:00:00+01:00', '2024-03-04T12:00:00+01:00', null, null, null);
insert into GroupListMembers values (5, 8, 1), (5, 7, 0), (6, 9, 0);");
            var reader = source.Reader;
            var ct = CancellationToken.None;

            // The key holding a quote matches nothing and must not break the query.
            Assert.Equal(new[] { "Files" }, reader.GetFolders(new[] { "k2", "k'3" }, ct).Select(x => x.DisplayName));
            // Only list 5 is asked for; its two rows come back as 7 then 8.
            Assert.Equal(new[] { 7, 8 }, reader.GetGroupLists(new[] { 5 }, ct).Select(x => x.GroupIds.Single()));
            // Hour 11 is the clock time as written with its +01:00 offset, not the UTC hour 10.
            Assert.Equal(new[] { (2, 3, 11) }, reader.GetActivities(ct, 3).Select(x => (x.ActivityId, x.GroupId.Value, x.StartTime.Hour)));
        }
    }
}
