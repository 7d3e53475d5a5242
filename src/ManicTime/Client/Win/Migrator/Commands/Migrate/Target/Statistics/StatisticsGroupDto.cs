/*
 * Immutable statistics group that holds display settings and its list of StatisticsDto. Json.NET
 * rebuilds stored groups through the full constructor. New groups come from the short constructor,
 * which leaves the id at 0, the timestamp null and the update time at DateTime.MinValue. Update
 * produces a changed copy that keeps the stored identity. SetMetadata is called by the database
 * configuration to stamp the assigned id and times onto a fresh copy.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Statistics
{
    public class StatisticsGroupDto
    {
        /// <summary>
        /// Zero until the database assigns an auto-incremented id. SaveAsync relies on zero to
        /// choose create over update.
        /// </summary>
        private readonly int statisticsGroupId;
        private readonly string name;
        private readonly int displayOrder;
        private readonly int statisticsGroupType;
        private readonly int? chartType;
        private readonly int? groupBy;
        private readonly string timestamp;
        private readonly DateTime updatedUtcTime;
        private readonly IReadOnlyList<StatisticsDto> statistics;

        public int StatisticsGroupId => statisticsGroupId;
        public string Name => name;
        public int DisplayOrder => displayOrder;
        public int StatisticsGroupType => statisticsGroupType;
        public int? ChartType => chartType;
        public int? GroupBy => groupBy;
        public string Timestamp => timestamp;
        public DateTime UpdatedUtcTime => updatedUtcTime;
        public IReadOnlyList<StatisticsDto> Statistics => statistics;

        [JsonConstructor]
        public StatisticsGroupDto(int statisticsGroupId, string name, int statisticsGroupType, int displayOrder, int? chartType, int? groupBy, string timestamp, DateTime updatedUtcTime, IReadOnlyList<StatisticsDto> statistics)
        {
            this.statisticsGroupId = statisticsGroupId;
            this.name = name;
            this.statisticsGroupType = statisticsGroupType;
            this.displayOrder = displayOrder;
            this.chartType = chartType;
            this.groupBy = groupBy;
            this.timestamp = timestamp;
            this.updatedUtcTime = updatedUtcTime;
            this.statistics = statistics;
        }

        /// <summary>
        /// For example, new StatisticsGroupDto("Apps", 1, 0, null, null, list) has
        /// StatisticsGroupId 0, so saving it creates a new record.
        /// </summary>
        public StatisticsGroupDto(string name, int statisticsGroupType, int displayOrder, int? chartType, int? groupBy, IReadOnlyList<StatisticsDto> statistics)
        {
            this.name = name;
            this.statisticsGroupType = statisticsGroupType;
            this.displayOrder = displayOrder;
            this.chartType = chartType;
            this.groupBy = groupBy;
            this.statistics = statistics;
        }

        public StatisticsGroupDto Update(string name, int statisticsGroupType, int displayOrder, int? chartType, int? groupBy, IReadOnlyList<StatisticsDto> statistics)
        {
            // The current id, Timestamp and UpdatedUtcTime are carried over, so saving the result
            // takes the update path.
            return new StatisticsGroupDto(StatisticsGroupId, name, statisticsGroupType, displayOrder, chartType, groupBy, Timestamp, UpdatedUtcTime, statistics);
        }

        public StatisticsGroupDto SetMetadata(int statisticsGroupId, string timestamp, DateTime updatedUtcTime)
        {
            // Because every field is readonly, the metadata is applied to a new instance instead
            // of changing this one.
            return new StatisticsGroupDto(statisticsGroupId, Name, StatisticsGroupType, DisplayOrder, ChartType, GroupBy, timestamp, updatedUtcTime, Statistics);
        }
    }
}
