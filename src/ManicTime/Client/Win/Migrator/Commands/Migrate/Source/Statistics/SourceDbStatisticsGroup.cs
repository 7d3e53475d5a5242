/*
 * One statistics group from the source database: its name, display order, type, graph type,
 * grouping and optional timeline. It also has fields for per-group results, which the row
 * constructor does not fill.
 */
using System;
using Oblatix.ManicTime.Shared.Database;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    public class SourceDbStatisticsGroup
    {
        public int StatisticsGroupId { get; set; }

        public string Name { get; set; }

        public int DisplayOrder { get; set; }

        public int StatisticsGroupType { get; set; }

        public int? GraphType { get; set; }

        public int GroupBy { get; set; }

        /// <summary>
        /// UpdatedTimestamp is held as an int, not a DateTime.
        /// </summary>
        public int UpdatedTimestamp { get; set; }

        public int? TimelineId { get; set; }

        public int Id { get; set; }

        public string Title { get; set; }

        public int TagId { get; set; }

        public int SubGroupId { get; set; }

        public DateTime StartDateTime { get; set; }

        public int Duration { get; set; }

        public int Count { get; set; }

        public DateTime EndDateTime { get; set; }

        public SourceDbStatisticsGroup()
        {
        }

        public SourceDbStatisticsGroup(DatabaseRow row)
        {
            // Eight columns are read by name; the properties from Id through EndDateTime keep
            // their defaults, such as 0 and DateTime.MinValue.
            StatisticsGroupId = row.Get<int>("StatisticsGroupId");
            Name = row.Get<string>("Name");
            DisplayOrder = row.Get<int>("DisplayOrder");
            StatisticsGroupType = row.Get<int>("StatisticsGroupType");
            // GraphType and TimelineId are read as nullable, so null columns stay null.
            GraphType = row.Get<int?>("GraphType");
            GroupBy = row.Get<int>("GroupBy");
            UpdatedTimestamp = row.Get<int>("UpdatedTimestamp");
            TimelineId = row.Get<int?>("TimelineId");
        }
    }
}
