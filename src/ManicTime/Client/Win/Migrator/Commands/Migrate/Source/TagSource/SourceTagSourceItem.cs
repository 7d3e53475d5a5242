/*
 * One tag source entry: its tags and its notes.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    public class SourceTagSourceItem
    {
        public string[] Tags { get; set; }

        public string Notes { get; set; }
    }
}
