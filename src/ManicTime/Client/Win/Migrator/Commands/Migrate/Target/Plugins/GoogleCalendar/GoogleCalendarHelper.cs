/*
 * Parses Google calendar text data into calendar name and login properties and supplies the
 * calendar id as the view timeline key.
 */
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.GoogleCalendar;
using ManicTime.Shared;
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.GoogleCalendar {
    public static class GoogleCalendarHelper {
        public static bool MigrateTargetValues(string textData, out string viewTimelineKey, out Dictionary<string, object> properties) {
            var googleCalendarTextData = new GoogleCalendarTextDataParser().Parse(textData);

            var dictionary = new Dictionary<string, object>();
            dictionary[Ids.Properties.GoogleCalendarCalendarName] = googleCalendarTextData.CalendarName;
            dictionary[Ids.Properties.GoogleCalendarLogin] = googleCalendarTextData.Login;

            // This replaces the key the caller chose, because TimelinePluginsHelper passes this
            // out parameter straight through as its own viewTimelineKey.
            viewTimelineKey = googleCalendarTextData.CalendarId;
            properties = dictionary;
            return true;
        }
    }
}
