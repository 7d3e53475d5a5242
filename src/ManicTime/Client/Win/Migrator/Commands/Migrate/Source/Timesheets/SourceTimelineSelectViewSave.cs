/*
 * The selected timelines of a timesheet, held as an array of strings.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    public class SourceTimelineSelectViewSave
    {
        public string[] SelectedTimelines { get; set; }
    }
}
