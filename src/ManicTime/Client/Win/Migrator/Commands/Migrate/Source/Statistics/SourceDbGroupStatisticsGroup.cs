namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    /// <summary>
    /// Links a group statistic to either a group or a folder; both ids are nullable.
    /// </summary>
    public class SourceDbGroupStatisticsGroup
    {
        public int GroupStatisticsGroupId { get; set; }

        public int GroupStatisticsId { get; set; }

        public int? GroupId { get; set; }

        public int? FolderId { get; set; }
    }
}
