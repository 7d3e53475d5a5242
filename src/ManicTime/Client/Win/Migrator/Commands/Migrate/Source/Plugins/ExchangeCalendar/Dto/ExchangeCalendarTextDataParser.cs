/*
 * Gives the shape of the settings an Exchange calendar timeline keeps as JSON in its text data,
 * read through the generic TextDataParser.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeCalendar.Dto
{
    public class ExchangeCalendarTextData
    {
        public string PersonalFolderName { get; set; }

        public string ConnectionSource { get; set; }

        public string DisplayName { get; set; }

        public string Owner { get; set; }
    }

    public class ExchangeCalendarTextDataParser : TextDataParser<ExchangeCalendarTextData>
    {
    }
}
