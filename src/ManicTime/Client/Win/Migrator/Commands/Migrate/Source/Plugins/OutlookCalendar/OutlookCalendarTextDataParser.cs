/*
 * Gives the shape of the calendar name and store an Outlook calendar timeline keeps as JSON text
 * data, parsed generically.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.OutlookCalendar
{
    public class OutlookCalendarTextData
    {
        public string CalendarName { get; set; }

        public string Store { get; set; }
    }

    public class OutlookCalendarTextDataParser : TextDataParser<OutlookCalendarTextData>
    {
    }
}
