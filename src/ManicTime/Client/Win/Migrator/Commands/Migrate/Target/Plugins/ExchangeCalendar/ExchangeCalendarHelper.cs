/*
 * Parses Exchange calendar text data and copies four of its values into a new property dictionary,
 * keyed by the Exchange calendar timeline property ids.
 */
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeCalendar.Dto;
using ManicTime.Shared;
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ExchangeCalendar {
    public static class ExchangeCalendarHelper {
        /// <summary>
        /// Indexer assignment writes each key even when the parsed value is null, so the result
        /// always holds all four keys. The method always returns true.
        /// </summary>
        public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties) {
            var exchangeCalendarTextData = new ExchangeCalendarTextDataParser().Parse(textData);
            var dictionary = new Dictionary<string, object>();
            dictionary[Ids.Properties.ExchangeCalendarTimelinePersonalFolderName] = exchangeCalendarTextData.PersonalFolderName;
            dictionary[Ids.Properties.ExchangeCalendarTimelineConnectionSource] = exchangeCalendarTextData.ConnectionSource;
            dictionary[Ids.Properties.ExchangeCalendarTimelineDisplayName] = exchangeCalendarTextData.DisplayName;
            dictionary[Ids.Properties.ExchangeCalendarTimelineOwner] = exchangeCalendarTextData.Owner;
            properties = dictionary;
            return true;
        }
    }
}
