/*
 * Reads groups, group lists, activities and per-group statistics from the source database as
 * lazily evaluated sequences. Each method opens its own connection through
 * CreateDatabaseConnection and holds it until the caller finishes or disposes the enumerator, so
 * no query runs before iteration starts. The cancellation token is checked on every row, so
 * cancelling stops a sequence partway through with OperationCanceledException. Rows are read by
 * column position and mapped into the Source* result types.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics;
using ManicTime.Shared;
using Shared.Storage;
using Shared.Storage.Sqlite;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source {
    public partial class SourceDatabaseReader
    {
        public IEnumerable<SourceGroup> GetGroups(CancellationToken cancelToken, string[] groupNames) {
            // With no names, the sequence ends before a connection is opened, since the IN list
            // below would otherwise be empty.
            if (groupNames.Length == 0)
                yield break;
            // Each name becomes a numbered parameter; for example ["A","B"] gives @name0 and
            // @name1, and the IN list is built from these keys so the names themselves are passed
            // as parameter values rather than written into the SQL text.
            var parameters = groupNames
                .Select((name, index) => new KeyValuePair<string, object>("@name" + index, name))
                .ToArray();
            using (var source = CreateDatabaseConnection(cancelToken)) {
                foreach (var row in source.Query(
                    @"SELECT " +
                    "GroupId, " + // 0
                    "GroupName, " + // 1
                    "IsActive, " + // 2
                    "UtcOffset, " + // 3
                    "GroupType, " + // 4
                    "GroupOrder " + // 5
                    "FROM [Groups] WHERE GroupName in (" + string.Join(",", parameters.Select(x => x.Key)) + ")",
                    parameters)) {
                    cancelToken.ThrowIfCancellationRequested();
                    // Positions follow the numbered SELECT list: IsActive is read as text and then
                    // converted, UtcOffset may come back null, and GroupOrder must be a long or
                    // the cast throws.
                    yield return new SourceGroup(
                        row[0].ToString(),
                        row[1].ToString(),
                        row[2].ToString().ToBoolean(),
                        row[3] as long?,
                        row[4].ToString(),
                        (long)row[5]);
                }
            }
        }

        public IEnumerable<SourceGroupList> GetLists(CancellationToken cancelToken, int[] groupIds) {
            using (Profiler.Measure("SourceDatabaseReader.GetLists", null)) {
                cancelToken.ThrowIfCancellationRequested();
                using (var source = CreateDatabaseConnection(cancelToken)) {
                    // Maps each list id to every group id that references it; for example rows
                    // (7,1) and (7,2) give 7 → [1,2]. Both queries use the same filter, so every
                    // list id read below has a key here.
                    var groupIdsByListId = source.Query(
                        $"SELECT GroupListId, GroupId FROM [GroupLists] WHERE GroupId in ({string.Join(",", groupIds)})")
                        .Select(x => new {ListId = (int) x[0], GroupId = (int) x[1]})
                        .GroupBy(x => x.ListId)
                        .ToDictionary(x => x.Key, x => x.Select(y => y.GroupId).ToArray());
                    cancelToken.ThrowIfCancellationRequested();
                    // Returns one row per list/group pair, so a list linked to two of the
                    // requested groups is yielded twice, each time with the full group id array;
                    // only columns 0 to 2 are used.
                    foreach (var row in source.Query(
                        $"SELECT " +
                        "GroupListId, " + // 0
                        "ListName, " + // 1
                        "IsActive, " + // 2
                        "ReportInDays, " + // 3
                        "FromDate, " + // 4
                        "ToDate, " + // 5
                        "TreeViewState, " + // 6
                        "RelativeRangeModel, " + // 7
                        $"ListOrder FROM [GroupLists] WHERE GroupId in ({string.Join(",", groupIds)})")) {
                        cancelToken.ThrowIfCancellationRequested();
                        yield return new SourceGroupList(
                            Convert.ToInt32(row[0]),
                            row[1].ToString(),
                            Convert.ToBoolean(row[2]),
                            groupIdsByListId[Convert.ToInt32(row[0])]);
                    }
                }
            }
        }

        public IEnumerable<SourceActivity> GetActivities(CancellationToken cancelToken, int groupId) {
            using (var source = CreateDatabaseConnection(cancelToken)) {
                cancelToken.ThrowIfCancellationRequested();
                // The timer covers only the wait for the first row and is stopped there, so time
                // the caller spends consuming rows is not measured.
                IDisposable timer = Profiler.Measure("SourceDatabaseReader.GetActivities", null);
                try {
                    foreach (var row in source.Query(
                        $"SELECT " +
                        "Id, " + // 0
                        "DisplayName, " + // 1
                        "GroupId, " + // 2
                        "GroupListId, " + // 3
                        "StartTime, " + // 4
                        "EndTime, " + // 5
                        "TextData " + // 6
                        $"FROM [Activities] WHERE GroupId = {groupId}")) {
                        // Disposing on the first row and clearing the reference keeps the finally
                        // block from disposing it a second time; finally still stops it when no
                        // rows arrive or enumeration is abandoned.
                        timer?.Dispose();
                        timer = null;
                        cancelToken.ThrowIfCancellationRequested();
                        // Start and end times are turned into invariant-culture strings and parsed
                        // back, so the stored value's format must be one DateTimeOffset.Parse
                        // accepts.
                        yield return new SourceActivity(
                            Convert.ToInt32(row[0]),
                            Convert.ToString(row[1], null),
                            row[2] == null ? (int?)null : Convert.ToInt32(row[2]),
                            row[3] == null ? (int?)null : Convert.ToInt32(row[3]),
                            DateTimeOffset.Parse(Convert.ToString(row[4], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture),
                            DateTimeOffset.Parse(Convert.ToString(row[5], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture),
                            Convert.ToString(row[6], null));
                    }
                } finally {
                    timer?.Dispose();
                }
            }
        }

        public IEnumerable<SourceDbGroupStatistics>
            GetGroupStatisticsByGroup(CancellationToken cancelToken)
        {
            // Yields statistics for every group in the Groups table, built on the connection that
            // is still being enumerated, one group at a time.
            using (Profiler.Measure("SourceDatabaseReader.GetStatistics", null)) {
                using (var source = CreateDatabaseConnection(cancelToken)) {
                    foreach (var row in source.Query("SELECT GroupId from [Groups]")) {
                        cancelToken.ThrowIfCancellationRequested();
                        // Parsing the text form accepts the id whatever numeric type the column
                        // returns.
                        var groupId = int.Parse(row[0].ToString());
                        yield return SourceDbGroupStatistics.Create(source, groupId);
                    }
                }
            }
        }
    }
}
