/*
 * Gives the shape of the user name and owner a Moves timeline keeps as JSON text data.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.Moves
{
    public class MovesTextData
    {
        public string UserName { get; set; }

        public string Owner { get; set; }
    }

    public class MovesTextDataParser : TextDataParser<MovesTextData>
    {
    }
}
