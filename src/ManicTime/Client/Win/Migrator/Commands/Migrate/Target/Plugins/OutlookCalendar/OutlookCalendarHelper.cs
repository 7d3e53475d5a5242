/*
 * Parses Outlook calendar text data and stores the calendar name and store as target properties,
 * always returning true.
 */
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.OutlookCalendar;
using ManicTime.Shared;
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.OutlookCalendar {
    public static class OutlookCalendarHelper {
        /// <summary>
        /// Both keys are always written, even when a parsed value is null, because assignment goes
        /// through the indexer.
        /// </summary>
        public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties) {
            var outlookCalendarTextData = new OutlookCalendarTextDataParser().Parse(textData);

            var dictionary = new Dictionary<string, object>();
            dictionary[Ids.Properties.OutlookCalendarCalendarName] = outlookCalendarTextData.CalendarName;
            dictionary[Ids.Properties.OutlookCalendarStore] = outlookCalendarTextData.Store;

            properties = dictionary;
            return true;
        }
    }
}
