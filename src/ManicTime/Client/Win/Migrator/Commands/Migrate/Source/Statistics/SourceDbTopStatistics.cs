/*
 * One top-list statistic setting from the source database: how many entries, of which type, under
 * an optional folder, along with fields for per-item results.
 */
using System;
using Oblatix.ManicTime.Shared.Database;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    public class SourceDbTopStatistics
    {
        public int TopStatisticsId { get; set; }

        public int TopCount { get; set; }

        public string TopType { get; set; }

        public int? FolderId { get; set; }

        public int IdItem { get; set; }

        public string Title { get; set; }

        public string Alias { get; set; }

        public int? IdParentFromActiveItemGroup { get; set; }

        public TimeSpan Duration { get; set; }

        public SourceDbTopStatistics()
        {
        }

        public SourceDbTopStatistics(DatabaseRow row)
        {
            // Four columns are read; FolderId stays null when its column is null, and the
            // properties from IdItem through Duration keep their defaults.
            TopStatisticsId = row.Get<int>("TopStatisticsId");
            TopCount = row.Get<int>("TopCount");
            TopType = row.Get<string>("TopType");
            FolderId = row.Get<int?>("FolderId");
        }
    }
}
