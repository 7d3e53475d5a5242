namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    /// <summary>
    /// Statistics built from groups, combined by the stored Operator text.
    /// </summary>
    public class SourceDbGroupStatistics
    {
        public int GroupStatisticsId { get; set; }

        public string Operator { get; set; }
    }
}
