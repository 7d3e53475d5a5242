/*
 * Reads sync-related records from a SQL Server Compact source database for migration. It returns
 * single JSON settings blobs, sequences of JSON documents picked by DataName prefix, Servers and
 * Timelines rows, and a sequence's maximum value. Each public method opens its own connection
 * through OpenConnection, times its work with Serilog, and disposes the connection when done. The
 * methods that return sequences are iterators, so no connection opens and no query runs until the
 * caller starts enumerating. That connection stays open until enumeration ends or the enumerator
 * is disposed. DataXml text is parsed as JSON with Json.NET and the shared Converter.Settings.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Threading;
using Oblatix.ManicTime.Shared.Database;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.QuickBooksExport;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.RecentSearch;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Server;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks;
using ManicTime.Shared;
using Newtonsoft.Json;
using Serilog;
using SerilogTimings.Extensions;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        /// <summary>
        /// Reads the single LastPomodoroTag row. A null DataXml result returns null instead of
        /// reaching the deserializer.
        /// </summary>
        public SourceLastPomodoroTag GetLastPomodoroTag(CancellationToken cancellationToken)
        {
            using (Log.Logger.TimeOperation($"{nameof(GetLastPomodoroTag)}"))
            using (var connection = OpenConnection(cancellationToken))
            {
                // Checked again after Open, so a cancel that arrives while the connection opens
                // stops before the query runs.
                cancellationToken.ThrowIfCancellationRequested();

                var sql = "SELECT DataXml FROM SyncData WHERE DataName = 'LastPomodoroTag'";
                var dataXml = connection.ExecuteScalar<string>(sql);
                return dataXml != null
                    ? JsonConvert.DeserializeObject<SourceLastPomodoroTag>(dataXml, Converter.Settings)
                    : null;
            }
        }

        /// <summary>
        /// Same single-row pattern as GetLastPomodoroTag, keyed by 'RecentSearches'. A null result
        /// gives null.
        /// </summary>
        public SourceRecentSearches GetRecentSearches(CancellationToken cancellationToken)
        {
            using (Log.Logger.TimeOperation($"{nameof(GetRecentSearches)}"))
            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = "SELECT DataXml FROM SyncData WHERE DataName = 'RecentSearches'";
                var dataXml = connection.ExecuteScalar<string>(sql);
                return dataXml != null
                    ? JsonConvert.DeserializeObject<SourceRecentSearches>(dataXml, Converter.Settings)
                    : null;
            }
        }

        /// <summary>
        /// Same single-row pattern, keyed by 'QuickBooksExportSettings'. A null result gives null.
        /// </summary>
        public SourceQuickBooksExportSettings GetQuickBooksExportSettings(CancellationToken cancellationToken)
        {
            using (Log.Logger.TimeOperation($"{nameof(GetQuickBooksExportSettings)}"))
            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sql = "SELECT DataXml FROM SyncData WHERE DataName = 'QuickBooksExportSettings'";
                var dataXml = connection.ExecuteScalar<string>(sql);
                return dataXml != null
                    ? JsonConvert.DeserializeObject<SourceQuickBooksExportSettings>(dataXml, Converter.Settings)
                    : null;
            }
        }

        /// <summary>
        /// Yields tag source instance documents lazily, one per matching row, deserializing each
        /// only as the caller advances.
        /// </summary>
        public IEnumerable<SourceTagSourceInstanceDocument> GetTagSourceInstanceDocuments(CancellationToken cancellationToken)
        {
            // The prefix matches any DataName starting with TagSource.TagSourceInstanceDocument.
            // NOT LIKE '%Cache%' excludes names containing Cache, so together with
            // GetTagSourceInstanceCacheDocuments each prefixed row goes to exactly one of the two
            // methods.
            var sql = @"SELECT DataXml FROM SyncData
                        WHERE DataName LIKE 'TagSource.TagSourceInstanceDocument%'
                        AND DataName NOT LIKE '%Cache%'";

            using (Log.Logger.TimeOperation($"{nameof(GetTagSourceInstanceDocuments)}"))
            using (var connection = OpenConnection(cancellationToken))
            {
                var reader = connection.ExecuteReader(sql, Array.Empty<KeyValuePair<string, object>>());

                while (reader.Read())
                {
                    // Checked once per row, so cancelling stops the enumeration between items by
                    // throwing into the consumer's loop.
                    cancellationToken.ThrowIfCancellationRequested();

                    var dataXml = (string)reader.GetValue(0);
                    yield return JsonConvert.DeserializeObject<SourceTagSourceInstanceDocument>(dataXml, Converter.Settings);
                }
            }
        }

        /// <summary>
        /// The complement of GetTagSourceInstanceDocuments: same prefix, but only names containing
        /// Cache. A name like TagSource.TagSourceInstanceDocumentCache1 lands here and not there.
        /// </summary>
        public IEnumerable<SourceTagSourceInstanceCacheDocument> GetTagSourceInstanceCacheDocuments(CancellationToken cancellationToken)
        {
            var sql = @"SELECT DataXml FROM SyncData
                        WHERE DataName LIKE 'TagSource.TagSourceInstanceDocument%'
                        AND DataName LIKE '%Cache%'";

            using (Log.Logger.TimeOperation($"{nameof(GetTagSourceInstanceCacheDocuments)}"))
            using (var connection = OpenConnection(cancellationToken))
            {
                var reader = connection.ExecuteReader(sql, Array.Empty<KeyValuePair<string, object>>());

                while (reader.Read())
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var dataXml = (string)reader.GetValue(0);
                    yield return JsonConvert.DeserializeObject<SourceTagSourceInstanceCacheDocument>(dataXml, Converter.Settings);
                }
            }
        }

        /// <summary>
        /// Yields one SourceServer per Servers row in the order the reader returns them, with no
        /// filtering.
        /// </summary>
        public IEnumerable<SourceServer> GetServers(CancellationToken cancellationToken)
        {
            var sql = "SELECT ServerUrl, RefToken, UpdateTime FROM Servers";

            using (Log.Logger.TimeOperation($"{nameof(GetServers)}"))
            using (var connection = OpenConnection(cancellationToken))
            {
                var reader = connection.ExecuteReader(sql, Array.Empty<KeyValuePair<string, object>>());

                while (reader.Read())
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // All three columns are cast directly to string, so a DBNull in any of them
                    // makes the cast throw InvalidCastException for that row.
                    yield return new SourceServer(
                        serverUrl: (string)reader.GetValue(0),
                        refToken: (string)reader.GetValue(1),
                        updateTime: (string)reader.GetValue(2)
                    );
                }
            }
        }

        public IEnumerable<SourceServerDocument> GetServerDocuments(CancellationToken cancellationToken)
        {
            // Matches every DataName beginning with ServerDocument, however many rows there are.
            var sql = "SELECT DataXml FROM SyncData WHERE DataName LIKE 'ServerDocument%'";

            using (Log.Logger.TimeOperation($"{nameof(GetServerDocuments)}"))
            using (var connection = OpenConnection(cancellationToken))
            {
                var reader = connection.ExecuteReader(sql, Array.Empty<KeyValuePair<string, object>>());
                while (reader.Read())
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var dataXml = (string)reader.GetValue(0);
                    yield return JsonConvert.DeserializeObject<SourceServerDocument>(dataXml, Converter.Settings);
                }
            }
        }

        public IEnumerable<SourceTimelineShare> GetTimelineShares(CancellationToken cancellationToken)
        {
            // Matches every DataName beginning with TimelineShare.
            var sql = "SELECT DataXml FROM SyncData WHERE DataName LIKE 'TimelineShare%'";

            using (Log.Logger.TimeOperation($"{nameof(GetTimelineShares)}"))
            using (var connection = OpenConnection(cancellationToken))
            {
                var reader = connection.ExecuteReader(sql, Array.Empty<KeyValuePair<string, object>>());
                while (reader.Read())
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var dataXml = (string)reader.GetValue(0);
                    yield return JsonConvert.DeserializeObject<SourceTimelineShare>(dataXml, Converter.Settings);
                }
            }
        }

        public IEnumerable<SourceFreshBooksDailyTimeEntryPerProjectDocument> GetFreshBooksDailyTimeEntryPerProjectDocuments(CancellationToken cancellationToken)
        {
            // Matches every DataName beginning with FreshBooksDailyTimeEntryPerProject.
            var sql = "SELECT DataXml FROM SyncData WHERE DataName LIKE 'FreshBooksDailyTimeEntryPerProject%'";

            using (Log.Logger.TimeOperation($"{nameof(GetFreshBooksDailyTimeEntryPerProjectDocuments)}"))
            using (var connection = OpenConnection(cancellationToken))
            {
                var reader = connection.ExecuteReader(sql, Array.Empty<KeyValuePair<string, object>>());
                while (reader.Read())
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var dataXml = (string)reader.GetValue(0);
                    yield return JsonConvert.DeserializeObject<SourceFreshBooksDailyTimeEntryPerProjectDocument>(dataXml, Converter.Settings);
                }

                // Runs only when the caller enumerates to the end. Stopping early skips it and
                // leaves cleanup to the connection's disposal.
                reader.Close();
            }
        }

        /// <summary>
        /// Returns the named sequence's current maximum as an int, or null when the query yields no
        /// value.
        /// </summary>
        public int? GetSequenceValue(string sequenceName, CancellationToken cancellationToken)
        {
            using (Log.Logger.TimeOperation($"{nameof(GetSequenceValue)}: {sequenceName}"))
            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // The name is passed as a parameter rather than concatenated. CAST converts
                // MaxValue to int on the database side before it is read.
                var sql = "SELECT CAST(MaxValue as int) FROM SYSTEM_SEQUENCES WHERE Name = @sequenceName";
                return connection.ExecuteScalar<int?>(sql, new KeyValuePair<string, object>("@sequenceName", sequenceName));
            }
        }

        /// <summary>
        /// Yields one SourceTimeline per Timelines row, checking cancellation before the query and
        /// again before each row.
        /// </summary>
        public IEnumerable<SourceTimeline> GetTimelineRecords(CancellationToken cancellationToken)
        {
            var sql = @"SELECT ID, ClientID, Guid, Name, RootRuleIndex, RootRuleID, UpdateTime, TypeIndex, AffectsWebSearch FROM Timelines";

            using (Log.Logger.TimeOperation($"{nameof(GetTimelines)}"))
            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var reader = connection.ExecuteReader(sql, Array.Empty<KeyValuePair<string, object>>());

                while (reader.Read())
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // Columns 0, 1 and 5 use hard casts and must hold non-null ints. Name,
                    // RootRuleIndex and TypeIndex use 'as', so DBNull becomes null.
                    // AffectsWebSearch is true only for a boxed int equal to 1: for example, 1
                    // gives true, while 0 or DBNull gives null or 0, which compares false.
                    yield return new SourceTimeline(
                        id: (int)reader.GetValue(0),
                        clientId: (int)reader.GetValue(1),
                        guid: (string)reader.GetValue(2),
                        name: reader.GetValue(3) as string,
                        rootRuleIndex: reader.GetValue(4) as int?,
                        rootRuleId: (int)reader.GetValue(5),
                        updateTime: (string)reader.GetValue(6),
                        typeIndex: reader.GetValue(7) as int?,
                        affectsWebSearch: reader.GetValue(8) as int? == 1
                    );
                }
            }
        }

        /// <summary>
        /// Returns an already opened connection that the caller owns and must dispose, as every
        /// caller here does with using. The timed operation covers only construction and Open.
        /// </summary>
        private SqlCeConnection OpenConnection(CancellationToken cancellationToken)
        {
            using (Log.Logger.TimeOperation($"{nameof(OpenConnection)}"))
            {
                // Checked before constructing the connection, so a cancelled token never touches
                // the database file.
                cancellationToken.ThrowIfCancellationRequested();

                var connection = new SqlCeConnection(connectionString);
                connection.Open();

                return connection;
            }
        }
    }
}
