namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    /// <summary>
    /// One statistic from the older database, placed in a group by StatisticsGroupId.
    /// </summary>
    public class SourceDbStatistics
    {
        public int StatisticsId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Color is kept as a plain integer, as stored.
        /// </summary>
        public int Color { get; set; }

        public bool IsVisible { get; set; }

        public string StatisticsType { get; set; }

        public int StatisticsGroupId { get; set; }

        public int? TimelineId { get; set; }
    }
}
