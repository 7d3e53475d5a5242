/*
 * The cached tags of one tag source instance, with a string timestamp and the instance id.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    public class SourceTagSourceInstanceCacheDocument
    {
        public SourceTagSourceItem[] Tags { get; set; }

        public string Timestamp { get; set; }

        public int TagSourceInstanceId { get; set; }
    }
}
