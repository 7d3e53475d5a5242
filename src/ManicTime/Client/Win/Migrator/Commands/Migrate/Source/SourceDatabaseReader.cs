/*
 * Reads the data a migration copies out of an encrypted SQL Server Compact database, opening a
 * separate connection for each call from the connection string built in the constructor. Each
 * reader method gets a connection from GetConnection, checks the cancellation token once, runs its
 * query and turns the rows into Source* objects. Rows are collected into a list before any item is
 * yielded. Settings and tag state kept as JSON text in the StateVariables table are read as one
 * scalar value and deserialized with Json.NET.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using System.Threading;
using Autofac;
using Oblatix.ManicTime.Shared.Database;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.PinnedTags;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets;
using Newtonsoft.Json;
using Shared.Storage;
using Shared.Storage.Sqlite;

#endregion

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        /// <summary>
        /// Built once in the constructor and used by every read; it never changes afterwards.
        /// </summary>
        private readonly string connectionString;

        /// <summary>
        /// The password is optional: when it is null or empty the Password clause is left out, but
        /// Encrypt Database = TRUE is always included.
        /// </summary>
        public SourceDatabaseReader(string databasePath, string databasePassword)
        {
            // Double quotes inside the password are doubled so the value stays inside its quoted
            // clause, e.g. a password of ab"c becomes Password = "ab""c";.
            connectionString = $@"Data Source=""{databasePath}"";Encrypt Database = TRUE;" +
                               $@"{(!string.IsNullOrEmpty(databasePassword) ? $@"Password = ""{databasePassword.Replace("\"", "\"\"")}"";" : string.Empty)}";
        }

        #region Variables

        #region State

        /// <summary>
        /// Returns null when no serialized settings are stored, so callers must handle a missing
        /// value instead of expecting defaults.
        /// </summary>
        public SourceDatabaseSettings GetDatabaseSettings(CancellationToken cancellationToken)
        {
            // The lifetime scope is created before the connection and disposed after it, because
            // using blocks are disposed in reverse order, so it covers the whole read and
            // deserialization.
            using (Scope.CreateLifetimeScope())
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = $@"select Data from StateVariables where Key='SettingsSerialized'";

                // Reads one value only. The key is a fixed literal, so nothing from the caller
                // enters this query.
                var rawData = connection.ExecuteScalar<string>(sql);

                // A null rawData skips deserialization and returns null. The serializer settings
                // come from GetJsonSerializerSettings, the same call every JSON read in this class
                // uses.
                return rawData != null ? JsonConvert.DeserializeObject<SourceDatabaseSettings>(rawData, GetJsonSerializerSettings()) : null;
            }
        }

        /// <summary>
        /// Iterator method: nothing runs, and no connection is opened, until the caller starts
        /// enumerating. The connection is disposed when enumeration ends or the enumerator is
        /// disposed.
        /// </summary>
        public IEnumerable<SourceTimeline> GetTimelines(CancellationToken cancellationToken)
        {
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = $@"select * from Timelines";

                // ToList reads every row before the first yield, so the query result is fully
                // consumed before any caller code runs. The connection stays open until
                // enumeration finishes.
                var items = connection.ExecuteReader(sql).Select(x => new SourceTimeline(x)).ToList();

                foreach (var item in items)
                    yield return item;
            }
        }

        #endregion

        #region Folder

        /// <summary>
        /// Returns the folders that belong to one timeline; the integer id is written straight into
        /// the SQL text.
        /// </summary>
        public IEnumerable<SourceFolder> GetFolders(int timelineId, CancellationToken cancellationToken)
        {
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = $@"select * from Folders where TimelineId = {timelineId}";

                var items = connection.ExecuteReader(sql).Select(x => new SourceFolder(x)).ToList();

                foreach (var item in items)
                    yield return item;
            }
        }

        #region Nové API

        /// <summary>
        /// Looks up folders by primary key. Ids that match no row are skipped, and each matching
        /// folder appears once.
        /// </summary>
        public IEnumerable<SourceFolder> GetFolders(int[] folderIds, CancellationToken cancellationToken)
        {
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // The ids are joined into an IN list, e.g. {3, 7, 9} gives where Id in(3, 7, 9).
                var sql = $@"select * from Folders where Id in({string.Join(", ", folderIds)})";

                var items = connection.ExecuteReader(sql).Select(x => new SourceFolder(x)).ToList();

                foreach (var item in items)
                    yield return item;
            }
        }

        /// <summary>
        /// Finds the folders used by activities with the given keys. A folder is returned at most
        /// once, even when many matching activities point to it.
        /// </summary>
        public IEnumerable<SourceFolder> GetFolders(string[] folderKeys, CancellationToken cancellationToken)
        {
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Each key becomes one equality test joined with or, and single quotes are
                // doubled. For example, keys "a" and "it's" give a.[Key] = 'a' or a.[Key] =
                // 'it''s'. A null key becomes an empty quoted value, because x?.Replace returns
                // null and null concatenates as nothing.
                var sql = $@"
select
  distinct
  f.*
from
  Folders f
  inner join Activities a on f.Id = a.FolderId
where
  {string.Join(" or ", folderKeys.Select(x => "a.[Key] = '" + x?.Replace("'", "''") + "'"))}
";

                var items = connection.ExecuteReader(sql).Select(x => new SourceFolder(x)).ToList();

                foreach (var item in items)
                    yield return item;
            }
        }

        #endregion

        #endregion

        #region Group

        #region Nové API

        /// <summary>
        /// Same IN-list lookup as the folder id overload, mapping rows to SourceGroup.
        /// </summary>
        public IEnumerable<SourceGroup> GetGroups(int[] groupIds, CancellationToken cancellationToken)
        {
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = $@"select * from Groups where Id in ({string.Join(", ", groupIds)})";

                var items = connection.ExecuteReader(sql).Select(x => new SourceGroup(x)).ToList();

                foreach (var item in items)
                    yield return item;
            }
        }

        /// <summary>
        /// Key-based group lookup that works like the folder key overload: groups are reached
        /// through Activities.GroupId, and distinct removes repeats.
        /// </summary>
        public IEnumerable<SourceGroup> GetGroups(string[] groupKeys, CancellationToken cancellationToken)
        {
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Single-quote doubling keeps each key inside its string literal, as in the folder
                // key query.
                var sql = $@"select distinct g.* from Groups g inner join Activities a on g.Id = a.GroupId where {string.Join(" or ", groupKeys.Select(x => "a.[Key] = '" + x?.Replace("'", "''") + "'"))}";

                var items = connection.ExecuteReader(sql).Select(x => new SourceGroup(x)).ToList();

                foreach (var item in items)
                    yield return item;
            }
        }

        #endregion

        #region GroupLists

        /// <summary>
        /// Returns membership rows, not one object per list, so a list with three members gives
        /// three SourceGroupList items.
        /// </summary>
        public IEnumerable<SourceGroupList> GetGroupLists(int[] groupListIds, CancellationToken cancellationToken)
        {
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Sorting by GroupListId and then SortOrder keeps each list's members together and
                // in order. For lists 2 and 1, all rows of list 1 come first, ordered by their
                // SortOrder.
                var sql = $@"
select
  *
from
  GroupListMembers
where
  GroupListId in ({string.Join(", ", groupListIds)})
order by
  GroupListId,
  SortOrder
";

                var items = connection.ExecuteReader(sql).Select(x => new SourceGroupList(x)).ToList();

                foreach (var item in items)
                    yield return item;
            }
        }

        #endregion

        #endregion

        #region Activity

        /// <summary>
        /// Unlike the iterators, this runs as soon as it is called and returns one number.
        /// COUNT(Id) counts only rows whose Id is not null.
        /// </summary>
        public int CountActivities(int timelineId, CancellationToken cancellationToken)
        {
            using (Scope.CreateLifetimeScope())
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // ExecuteScalar<int> turns the single COUNT result into the return value; a
                // timeline with no activities gives 0.
                var sql = $@"select COUNT(Id) from Activities where TimelineId = {timelineId}";

                return connection.ExecuteScalar<int>(sql);
            }
        }

        /// <summary>
        /// Returns all activities of one timeline in one pass. ToList holds them all in memory, so
        /// a very large timeline costs memory in proportion to its row count.
        /// </summary>
        public IEnumerable<SourceActivity> GetActivities(int timelineId, CancellationToken cancellationToken)
        {
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = $@"select * from Activities where TimelineId = {timelineId}";

                var items = connection.ExecuteReader(sql).Select(x => new SourceActivity(x)).ToList();

                foreach (var item in items)
                    yield return item;
            }
        }

        #endregion

        /// <summary>
        /// Opens a connection and closes it again without reading anything. It succeeds only if
        /// GetConnection returns and the token is not cancelled, so any error raised while opening
        /// reaches the caller.
        /// </summary>
        public void AssertPassword(CancellationToken cancellationToken)
        {
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        #endregion

        #region Statistics

        /// <summary>
        /// Reads the whole GroupStatistics table with no filter; the other statistics readers below
        /// follow the same pattern for their own tables.
        /// </summary>
        public IEnumerable<SourceDbGroupStatistics> GetGroupStatistics(CancellationToken cancellationToken)
        {
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = $@"select * from GroupStatistics";

                var items = connection.ExecuteReader(sql).Select(x => new SourceDbGroupStatistics(x)).ToList();

                foreach (var item in items)
                    yield return item;
            }
        }

        public IEnumerable<SourceDbTopStatistics> GetTopStatistics(CancellationToken cancellationToken)
        {
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = $@"select * from TopStatistics";

                var items = connection.ExecuteReader(sql).Select(x => new SourceDbTopStatistics(x)).ToList();

                foreach (var item in items)
                    yield return item;
            }
        }

        public IEnumerable<SourceDbGroupStatisticsGroup> GetGroupStatisticsGroup(CancellationToken cancellationToken)
        {
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = $@"select * from GroupStatisticsGroup";

                var items = connection.ExecuteReader(sql).Select(x => new SourceDbGroupStatisticsGroup(x)).ToList();

                foreach (var item in items)
                    yield return item;
            }
        }

        /// <summary>
        /// Copies the whole Statistics table; rows come back in whatever order the database returns
        /// them, because no order by is given.
        /// </summary>
        public IEnumerable<SourceDbStatistics> GetStatistics(CancellationToken cancellationToken)
        {
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = $@"select * from Statistics";

                var items = connection.ExecuteReader(sql).Select(x => new SourceDbStatistics(x)).ToList();

                foreach (var item in items)
                    yield return item;
            }
        }

        public IEnumerable<SourceDbStatisticsGroup> GetStatisticsGroups(CancellationToken cancellationToken)
        {
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = $@"select * from StatisticsGroups";

                var items = connection.ExecuteReader(sql).Select(x => new SourceDbStatisticsGroup(x)).ToList();

                foreach (var item in items)
                    yield return item;
            }
        }

        #endregion

        #region Timesheets

        /// <summary>
        /// Returns every timesheet row with no filter and no guaranteed order.
        /// </summary>
        public IEnumerable<SourceTimeSheet> GetTimesheetRows(CancellationToken cancellationToken)
        {
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = $@"select * from Timesheets";

                var items = connection.ExecuteReader(sql).Select(x => new SourceTimeSheet(x)).ToList();

                foreach (var item in items)
                    yield return item;
            }
        }

        #endregion

        #region PinnedTags

        /// <summary>
        /// The table name is bracketed, but the query is otherwise the same unfiltered read as the
        /// other tables.
        /// </summary>
        public IEnumerable<SourceTagShortcut> GetTagShortcutRows(CancellationToken cancellationToken)
        {
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = $@"select * from [TagShortcuts]";

                var items = connection.ExecuteReader(sql).Select(x => new SourceTagShortcut(x)).ToList();

                foreach (var item in items)
                    yield return item;
            }
        }

        /// <summary>
        /// Returns an array, not a lazy sequence, so the connection is already closed when the
        /// caller gets the result. Returns null when no serialized data is stored.
        /// </summary>
        public SourcePinnedTag[] GetPinnedTags(CancellationToken cancellationToken)
        {
            using (Scope.CreateLifetimeScope())
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = $@"select Data from [StateVariables] where Key='TagShortcutsSerialized'";

                var rawData = connection.ExecuteScalar<string>(sql);

                // The JSON is read as a SourcePinnedTagsDocument and then turned into an array
                // with ToArray.
                return rawData != null ? JsonConvert.DeserializeObject<SourcePinnedTagsDocument>(rawData, GetJsonSerializerSettings()).ToArray() : null;
            }
        }

        /// <summary>
        /// Reads the JSON stored under the LastActiveTagController state key and deserializes it
        /// the same way as the settings: null data gives null.
        /// </summary>
        public SourceLastActiveTagController GetLastActiveTagController(CancellationToken cancellationToken)
        {
            using (Scope.CreateLifetimeScope())
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = $@"select Data from [StateVariables] where Key='LastActiveTagController'";

                var rawData = connection.ExecuteScalar<string>(sql);

                return rawData != null ? JsonConvert.DeserializeObject<SourceLastActiveTagController>(rawData, GetJsonSerializerSettings()) : null;
            }
        }

        /// <summary>
        /// Same scalar-and-deserialize pattern for the LastStopwatchTag key; the result is null
        /// when nothing is stored.
        /// </summary>
        public SourceLastStopwatchTag GetLastStopwatchTag(CancellationToken cancellationToken)
        {
            using (Scope.CreateLifetimeScope())
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = $@"select Data from [StateVariables] where Key='LastStopwatchTag'";

                var rawData = connection.ExecuteScalar<string>(sql);

                return rawData != null ? JsonConvert.DeserializeObject<SourceLastStopwatchTag>(rawData, GetJsonSerializerSettings()) : null;
            }
        }

        /// <summary>
        /// Reads the LastTimerDurations state key and returns null when it has no data, matching
        /// the other StateVariables readers.
        /// </summary>
        public SourceLastTimerDurations GetLastTimerDurations(CancellationToken cancellationToken)
        {
            using (Scope.CreateLifetimeScope())
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = $@"select Data from [StateVariables] where Key='LastTimerDurations'";

                var rawData = connection.ExecuteScalar<string>(sql);

                return rawData != null ? JsonConvert.DeserializeObject<SourceLastTimerDurations>(rawData, GetJsonSerializerSettings()) : null;
            }
        }

        #endregion
    }
}
