/*
 * Immutable pair of a key and an integer report group type, used in the GroupKeys list of a group
 * statistic.
 */
using Shared;
using Shared.Storage.DocumentDb;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Statistics
{
    public class StatisticsGroupKeyDto
    {
        private readonly string key;
        private readonly int reportGroupType;

        public string Key => key;
        public int ReportGroupType => reportGroupType;

        public StatisticsGroupKeyDto(string key, int reportGroupType)
        {
            this.key = key;
            this.reportGroupType = reportGroupType;
        }
    }
}
