/*
 * Reads tag statistics, timesheets and tag shortcuts from the SQL Server Compact source database,
 * each as a lazy iterator that streams rows as the caller enumerates. Every method opens its own
 * connection, and that connection stays open until enumeration finishes or the enumerator is
 * disposed. Statistics rows are mapped column by column, while timesheet and shortcut rows are
 * JSON text in the first column, deserialized with the shared JSON settings.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets;
using Newtonsoft.Json;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        public IEnumerable<SourceDbStatisticsGroup> GetTagStatisticsGroups(CancellationToken cancellationToken)
        {
            // Because this is an iterator, the check runs on the first MoveNext, not when the
            // method is called.
            cancellationToken.ThrowIfCancellationRequested();
            using (DisposableFactory.Create("GetStatistics", null))
            using (SqlCeConnection connection = CreateConnection(cancellationToken))
            {
                // The inner join drops groups without subgroups and repeats the group's Id, Title
                // and TagId on every subgroup row, so a group with three subgroups yields three
                // objects sharing one Id. The ordering by TagId keeps each tag's rows together.
                const string sql = @"    select      g.Id, g.Title, g.TagId, sg.Id, sg.StartDateTime, sg.Duration, sg.Count, sg.EndDateTime
    from        StatisticsGroups g
    inner join  StatisticsSubGroups sg on g.Id = sg.StatisticId
    where g.Type = 'Tag'
    order by TagId";

                foreach (object[] result in connection.Query(sql))
                {
                    // Checked per row so a long statistics read can stop between rows.
                    cancellationToken.ThrowIfCancellationRequested();
                    yield return new SourceDbStatisticsGroup
                    {
                        Id = Convert.ToInt32(result[0]),
                        Title = Convert.ToString(result[1], null),
                        TagId = Convert.ToInt32(result[2]),
                        SubGroupId = Convert.ToInt32(result[3]),
                        StartDateTime = Convert.ToDateTime(result[4]),
                        Duration = Convert.ToInt32(result[5]),
                        Count = Convert.ToInt32(result[6]),
                        EndDateTime = Convert.ToDateTime(result[7])
                    };
                }
            }
        }

        public IEnumerable<SourceTimeSheet> GetTimesheets(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            using (DisposableFactory.Create("GetTimesheets", null))
            using (SqlCeConnection connection = CreateConnection(cancellationToken))
            {
                const string sql = @"    Select  *
    from    TimeSheetAppearances";

                foreach (object[] result in connection.Query(sql))
                {
                    // Only the first column is read and deserialized.
                    yield return JsonConvert.DeserializeObject<SourceTimeSheet>(Convert.ToString(result[0], null), JsonSettingsProvider.GetSettings());
                }
            }
        }

        public IEnumerable<SourceTagShortcut> GetTagShortcuts(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            using (DisposableFactory.Create("GetTagShortcuts", null))
            using (SqlCeConnection connection = CreateConnection(cancellationToken))
            {
                const string sql = @"    Select  *
    from    TagShortcuts";

                foreach (object[] result in connection.Query(sql))
                {
                    // Each row yields one shortcut, deserialized with the same settings as
                    // timesheets.
                    yield return JsonConvert.DeserializeObject<SourceTagShortcut>(Convert.ToString(result[0], null), JsonSettingsProvider.GetSettings());
                }
            }
        }
    }
}
