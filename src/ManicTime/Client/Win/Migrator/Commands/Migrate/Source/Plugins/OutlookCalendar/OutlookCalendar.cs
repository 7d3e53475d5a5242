/*
 * Serializable record of one Outlook calendar: its name, an integer color and its Outlook id.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.OutlookCalendar
{
    [System.Serializable]
    public class OutlookCalendar
    {
        public string Name { get; set; }

        public int Color { get; set; }

        public string OutlookCalendarId { get; set; }
    }
}
