/*
 * Links a group statistic to a group or a folder, read from a database row. It also carries the
 * fields of an all-groups statistics result, whose column positions are fixed as constants.
 */
using System;
using Oblatix.ManicTime.Shared.Database;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    public class SourceDbGroupStatisticsGroup
    {
        public int GroupStatisticsGroupId { get; set; }

        public int GroupStatisticsId { get; set; }

        public int? GroupId { get; set; }

        public int? FolderId { get; set; }

        // Column positions of the all-groups statistics query.
        public const int COLUMN_GROUPNAME = 0;
        public const int COLUMN_DISPLAYVALUE = 1;
        public const int COLUMN_COUNTIDSFROMTABLEFORGROUP = 2;
        public const int COLUMN_COUNTNOTMERGEDITEMSFROMREPORTORARTURLFROMACTIVEITEMGROUP = 3;
        public const int COLUMN_COUNTITEMSFROMACTIVEITEMGROUP = 4;
        public const int COLUMN_COUNTALL = 5;
        public const int COLUMN_GROUPITEMCACHE = 6;
        public const int COLUMN_MINDURATION = 7;
        public const int COLUMN_MAXDURATION = 8;
        public const int COLUMN_CACHEDGROUPITEMCOUNT = 9;
        public const int COLUMN_CACHEDROWCOUNT = 10;
        /// <summary>
        /// The positions run from 0 to 11 with no gap, so a result read through them has twelve
        /// columns.
        /// </summary>
        public const int COLUMN_APPEARSINACTIVEGROUPING = 11;

        public string GroupName { get; set; }

        public string DisplayName { get; set; }

        public int IdsFromTable { get; set; }

        public int NotMergedItems { get; set; }

        public int ItemsCount { get; set; }

        public int AllIdsFromTable { get; set; }

        public TimeSpan GroupItemCache { get; set; }

        public TimeSpan MinDuration { get; set; }

        public TimeSpan MaxDuration { get; set; }

        public int CacheRows { get; set; }

        public int CachedGroupItemCount { get; set; }

        public int AppearsInActiveGrouping { get; set; }

        /// <summary>
        /// StartTime and TagId have no column position among the constants above.
        /// </summary>
        public DateTime StartTime { get; set; }

        public int TagId { get; set; }

        public SourceDbGroupStatisticsGroup()
        {
        }

        public SourceDbGroupStatisticsGroup(DatabaseRow row)
        {
            // Columns are read here by name, not through the COLUMN_ positions. GroupId and
            // FolderId are read as nullable, so a null column stays null, and every property from
            // GroupName to TagId keeps its default.
            GroupStatisticsGroupId = row.Get<int>("GroupStatisticsGroupId");
            GroupStatisticsId = row.Get<int>("GroupStatisticsId");
            GroupId = row.Get<int?>("GroupId");
            FolderId = row.Get<int?>("FolderId");
        }
    }
}
