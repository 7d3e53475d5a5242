/*
 * Gives the shape of the calendar id, name and login a Google Calendar timeline keeps as JSON text
 * data, read by the generic parser.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.GoogleCalendar
{
    public class GoogleCalendarTextData
    {
        public string CalendarId { get; set; }

        public string CalendarName { get; set; }

        public string Login { get; set; }
    }

    public class GoogleCalendarTextDataParser : TextDataParser<GoogleCalendarTextData>
    {
    }
}
