/*
 * One group statistic from the source SQL Server CE database, built either from a row already read
 * or by querying one column for a given id.
 */
using System.Data.SqlServerCe;
using Oblatix.ManicTime.Shared.Database;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    public class SourceDbGroupStatistics
    {
        public int GroupStatisticsId { get; set; }

        public string Operator { get; set; }

        public string GroupName { get; set; }

        public int? ItemId { get; set; }

        public SourceDbGroupStatistics()
        {
        }

        public SourceDbGroupStatistics(DatabaseRow row)
        {
            // Only the id and Operator are read from the row, so GroupName and ItemId stay null.
            GroupStatisticsId = row.Get<int>("GroupStatisticsId");
            Operator = row.Get<string>("Operator");
        }

        /// <summary>
        /// The group statistic kept under a group's id, read on the given open connection.
        /// </summary>
        public static SourceDbGroupStatistics Create(SqlCeConnection connection, int groupStatisticsId)
        {
            // Only Operator is fetched; the id is bound as the @id parameter rather than joined
            // into the SQL text.
            return new SourceDbGroupStatistics
            {
                GroupStatisticsId = groupStatisticsId,
                Operator = connection.ExecuteScalar<string>("select Operator from GroupStatistics where GroupStatisticsId = @id", new System.Collections.Generic.KeyValuePair<string, object>("@id", groupStatisticsId))
            };
        }
    }
}
