/*
 * Reads server-related records from the source database as lazily enumerated sequences. Each
 * method opens its own read connection and a disposable scope only when enumeration begins. It
 * then checks the token once and maps each row, by column position, into an object. The connection
 * and scope stay open until the caller finishes or disposes the enumerator, so each sequence
 * should be consumed promptly.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Server;
using Newtonsoft.Json;
using Shared.Storage;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        /// <summary>
        /// The query text comes from a string resource, so its column order must match the
        /// positional indexes used below.
        /// </summary>
        public IEnumerable<SourceServer> GetServerResources(CancellationToken cancelToken)
        {
            using (DisposableFactory.Create(StringResourceLoader.LookupString(12104), null))
            using (var connection = OpenReadConnection(cancelToken))
            {
                // Cancellation is checked only once, after the connection opens; while rows
                // stream, the token is not consulted again here.
                cancelToken.ThrowIfCancellationRequested();
                var sql = StringResourceLoader.LookupString(12200);

                foreach (var row in connection.Query(sql))
                {
                    // The stored integer is cast straight to ApproveServerTagsType, so a number
                    // with no matching member passes through as an unnamed enum value.
                    yield return new SourceServer
                    {
                        Id = Convert.ToInt32(row[0]),
                        Name = Convert.ToString(row[1]),
                        Url = Convert.ToString(row[2]),
                        UserName = Convert.ToString(row[3]),
                        UseDefaultCredentials = Convert.ToBoolean(row[4]),
                        ApproveServerTags = (ApproveServerTagsType)Convert.ToInt32(row[5])
                    };
                }
            }
        }
        
        public IEnumerable<SourceServerDocument> GetClientDocuments(CancellationToken cancelToken)
        {
            using (DisposableFactory.Create(StringResourceLoader.LookupString(11499), null))
            using (var connection = OpenReadConnection(cancelToken))
            {
                cancelToken.ThrowIfCancellationRequested();
                var sql = @"
SELECT
ChangeVersion, SerializedContent
FROM
ClientDocument;";

                foreach (var row in connection.Query(sql))
                {
                    var content = JsonConvert.DeserializeObject<SourceServerDocument>(
                        Convert.ToString(row[1]),
                        JsonSerialization.DefaultSettings);

                    // The row's ChangeVersion column overwrites whatever version the serialized
                    // JSON carried, so callers always see the column value.
                    content.ChangeVersion = Convert.ToInt32(row[0]);

                    yield return content;
                }
            }
        }
        
        public IEnumerable<SourceTimelineShare> GetTimelineSharedTo(CancellationToken cancelToken)
        {
            using (DisposableFactory.Create(StringResourceLoader.LookupString(11467), null))
            using (var connection = OpenReadConnection(cancelToken))
            {
                cancelToken.ThrowIfCancellationRequested();
                var sql = @"
SELECT
OwnerEmail,
SharedWithEmail,
SharedWithTeamUniqueId,
[Start],
ThumbnailKey
FROM
TimelineSharedTo;";

                // The query has no ORDER BY, so the share order is whatever the database returns.
                foreach (var row in connection.Query(sql))
                {
                    yield return new SourceTimelineShare
                    {
                        OwnerEmail = Convert.ToString(row[0]),
                        SharedWithEmail = Convert.ToString(row[1]),
                        SharedWithTeamUniqueId = Convert.ToString(row[2]),
                        Start = Convert.ToDateTime(row[3]),
                        ThumbnailKey = Convert.ToString(row[4])
                    };
                }
            }
        }
    }
}
