/*
 * A saved date range view: the range type with integer From and To values.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    public class SourceDateRangeViewSave
    {
        public SourceDateRangeType DateRangeType { get; set; }

        public int From { get; set; }

        public int To { get; set; }
    }
}
