namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    /// <summary>
    /// Top-N statistic: TopCount items of TopType, optionally limited to a folder.
    /// </summary>
    public class SourceDbTopStatistics
    {
        public int TopStatisticsId { get; set; }

        public int TopCount { get; set; }

        public string TopType { get; set; }

        public int? FolderId { get; set; }
    }
}
