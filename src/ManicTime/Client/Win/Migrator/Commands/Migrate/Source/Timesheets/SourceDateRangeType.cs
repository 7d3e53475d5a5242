/*
 * Lists the named date ranges a timesheet source can select; Today is zero and the default.
 */
using Newtonsoft.Json;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
   public enum SourceDateRangeType
   {
      Today,
      Week,
      Month,
      Year,
      WeekToDate,
      MonthToDate,
      YearToDate,
      PreviousWeek,
      PreviousMonth,
      PreviousYear,
      Last7Days,
      Last30Days,
      LastYear,
      /// <summary>
      /// Numbers are implicit, so inserting or reordering members above shifts the values of Custom
      /// and MaxRange.
      /// </summary>
      Custom,
      MaxRange
   }
}
