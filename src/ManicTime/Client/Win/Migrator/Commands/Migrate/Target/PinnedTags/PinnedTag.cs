/*
 * Holds one pinned tag's labels, notes and pin position for migration.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.PinnedTags
{
    public class PinnedTag
    {
        public string[] Tags { get; set; }
        public string Notes { get; set; }
        public int PinIndex { get; set; }
    }
}
