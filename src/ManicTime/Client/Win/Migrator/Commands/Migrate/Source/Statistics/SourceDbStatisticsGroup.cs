namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    /// <summary>
    /// A statistics group; optional fields are nullable and the rest are stored as raw integers.
    /// </summary>
    public class SourceDbStatisticsGroup
    {
        public int StatisticsGroupId { get; set; }

        public string Name { get; set; }

        public int DisplayOrder { get; set; }

        public int StatisticsGroupType { get; set; }

        public int? GraphType { get; set; }

        public int GroupBy { get; set; }

        /// <summary>
        /// Held as an int, not a date type, so it is copied as stored.
        /// </summary>
        public int UpdatedTimestamp { get; set; }

        public int? TimelineId { get; set; }
    }
}
