/*
 * One statistic definition from the source database: its name, color, visibility, type, owning
 * group and optional timeline. It also has fields for computed values, which the row constructor
 * leaves unset.
 */
using System;
using Oblatix.ManicTime.Shared.Database;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    public class SourceDbStatistics
    {
        public int StatisticsId { get; set; }

        public string Name { get; set; }

        public int Color { get; set; }

        public bool IsVisible { get; set; }

        public string StatisticsType { get; set; }

        public int StatisticsGroupId { get; set; }

        public int? TimelineId { get; set; }

        public int Duration { get; set; }

        public int TagId { get; set; }

        public string GroupName { get; set; }

        public int GroupColor { get; set; }

        public byte DurationType { get; set; }

        public string LinkedTags { get; set; }

        public int ResolvedTagId { get; set; }

        public DateTime Date { get; set; }

        public SourceDbStatistics()
        {
        }

        public SourceDbStatistics(DatabaseRow row)
        {
            // Seven columns are read by name; the properties from Duration through Date are not
            // read from the row and keep their defaults.
            StatisticsId = row.Get<int>("StatisticsId");
            Name = row.Get<string>("Name");
            Color = row.Get<int>("Color");
            IsVisible = row.Get<bool>("IsVisible");
            StatisticsType = row.Get<string>("StatisticsType");
            StatisticsGroupId = row.Get<int>("StatisticsGroupId");
            // TimelineId is read as nullable, so a statistic with no timeline keeps null rather
            // than 0.
            TimelineId = row.Get<int?>("TimelineId");
        }
    }
}
