/*
 * Streams rows from the source database into statistics objects: one method yields running tag
 * timers, the other yields per-tag durations along with the tag each resolves to and the names of
 * its linked parents. Both are lazy iterators, so the measurement scope and the connection stay
 * open until the caller finishes or disposes the enumeration. Cancellation is checked before the
 * connection opens and again on every row.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics;
using Shared.Utils;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        public IEnumerable<SourceDbGroupStatisticsGroup> GetActiveHistory(CancellationToken cancellationToken)
        {
            using (PerformanceLog.Measure(nameof(GetActiveHistory), null))
            {
                cancellationToken.ThrowIfCancellationRequested();
                using (var connection = OpenConnection(cancellationToken))
                {
                    // The join drops the tag that GetSettingTag returns for the idle setting.
                    // ISNULL turns a missing setting into -1, because comparing against NULL would
                    // filter out every row. The name falls back to the path when it is null or
                    // empty.
                    const string sql = @"
SELECT ACTIVE_TAG_TIMER.ACTIVE_TAG_TIMER_ID, ACTIVE_TAG_TIMER.START_TIME,
ACTIVE_TAG_TIMER.TAG_ID, ISNULL(NULLIF(TAG.NAME, ''), TAG.PATH), ISNULL(TAG.COLOR, 0)
  FROM ACTIVE_TAG_TIMER
  JOIN TAG ON TAG.TAG_ID = ACTIVE_TAG_TIMER.TAG_ID
   AND TAG.TAG_ID <> ISNULL(dbo.GetSettingTag(null, 0x8 /*
idle*/, 0x2 /* fallback to null */ ), -1)";

                    foreach (var row in connection.ExecuteQuery(sql))
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        var group = new SourceDbGroupStatisticsGroup();

                        // Columns are read by position, so these indexes must follow the SELECT
                        // list order.
                        group.GroupId = Convert.ToInt32(row[0]);
                        group.GroupName = row[3].ToStringOrNull();
                        group.StartTime = Convert.ToDateTime(row[1]);
                        group.TagId = Convert.ToInt32(row[2]);

                        yield return group;
                    }
                }
            }
        }

        public IEnumerable<SourceDbStatistics> GetMeasurements(CancellationToken cancellationToken)
        {
            using (PerformanceLog.Measure(nameof(GetMeasurements), null))
            {
                cancellationToken.ThrowIfCancellationRequested();
                using (var connection = OpenConnection(cancellationToken))
                {
                    // Each duration joins to the tag that GetSettingTag resolves it to, falling
                    // back to its own id, while TAG_DURATION.TAG_ID keeps the stored id.
                    // LINKED_TAG joins the names of the resolved tag's parent tags, each prefixed
                    // with CR LF, and STUFF strips the first two characters: parents A and B give
                    // "A\r\nB".
                    const string sql = @"
SELECT TAG_DURATION.DURATION, TAG_DURATION.DURATION_TYPE, TAG_DURATION.DATE,
       TAG_DURATION.TAG_ID, ISNULL(NULLIF(TAG.NAME, ''), TAG.PATH), ISNULL(TAG.COLOR, 0), LINKED_TAG.NAMES, TAG.TAG_ID AS FINAL_TAG_ID, TAG.TAG_NO
  FROM TAG_DURATION
  JOIN TAG ON TAG.TAG_ID = dbo.GetSettingTag(TAG_DURATION.TAG_ID, 0x1 /*merged*/, 0x1 /*fallback to tag id*/ ) 
  OUTER APPLY (SELECT TAG_NAMES.VALUE AS NAMES 
                 FROM LINKER 
                 OUTER APPLY(SELECT STUFF((SELECT CHAR(13) + CHAR(10) + ISNULL(NULLIF(TAG.NAME,''), TAG.PATH)
                                             FROM TAG 
                                            WHERE TAG.TAG_ID = LINKER.PARENT_TAG_ID
                                              AND LINKER.CHILD_TAG_ID = dbo.GetSettingTag(TAG_DURATION.TAG_ID, 0x1 /*merged*/, 0x1 /*fallback to tag id*/ ) 
                                              FOR XML PATH('')), 1, 2, '') AS VALUE
                            ) AS TAG_NAMES) LINKED_TAG
                 ";

                    foreach (var row in connection.ExecuteQuery(sql))
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        var data = new SourceDbStatistics();

                        data.Duration = Convert.ToInt32(row[0]);
                        // TagId is the stored tag and ResolvedTagId is the tag it resolved to; the
                        // two are equal when the fallback applies.
                        data.TagId = Convert.ToInt32(row[3]);
                        data.GroupName = row[4].ToStringOrNull();
                        data.GroupColor = Convert.ToInt32(row[5]);
                        // Convert.ToByte throws if the stored value falls outside 0–255.
                        data.DurationType = Convert.ToByte(row[1]);
                        data.LinkedTags = row[6].ToStringOrNull();
                        data.ResolvedTagId = Convert.ToInt32(row[7]);
                        data.Date = Convert.ToDateTime(row[2]);

                        yield return data;
                    }
                }
            }
        }
    }
}
