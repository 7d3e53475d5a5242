/*
 * Parses conversation-history-calls text data and stores its connection source and display name as
 * target properties, always returning true.
 */
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeConversationHistoryCalls.Dto;
using ManicTime.Shared;
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ExchangeConversationHistoryCalls {
    public static class ExchangeConversationHistoryCallsHelper {

        public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties) {
            var exchangeConversationHistoryCallsTextData = new ExchangeConversationHistoryCallsTextDataParser().Parse(textData);
            var dictionary = new Dictionary<string, object>();
            // Both entries reuse the Exchange calendar timeline property ids, so the keys match
            // those written for Exchange calendar timelines.
            dictionary[Ids.Properties.ExchangeCalendarTimelineConnectionSource] = exchangeConversationHistoryCallsTextData.ConnectionSource;
            dictionary[Ids.Properties.ExchangeCalendarTimelineDisplayName] = exchangeConversationHistoryCallsTextData.DisplayName;
            properties = dictionary;
            return true;
        }
    }
}
