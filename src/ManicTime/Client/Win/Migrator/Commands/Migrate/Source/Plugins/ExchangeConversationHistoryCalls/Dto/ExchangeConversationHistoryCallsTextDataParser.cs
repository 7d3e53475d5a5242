/*
 * Gives the shape of the connection source and display name an Exchange call-history timeline
 * keeps as JSON text data, read by TextDataParser.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeConversationHistoryCalls.Dto
{
    public class ExchangeConversationHistoryCallsTextData
    {
        public string ConnectionSource { get; set; }

        public string DisplayName { get; set; }
    }

    public class ExchangeConversationHistoryCallsTextDataParser : TextDataParser<ExchangeConversationHistoryCallsTextData>
    {
    }
}
