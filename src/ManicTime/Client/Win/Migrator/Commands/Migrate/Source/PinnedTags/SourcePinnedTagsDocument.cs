using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.PinnedTags
{
    /// <summary>
    /// The serialized pinned tags: a JSON array of pins.
    /// </summary>
    public class SourcePinnedTagsDocument : List<SourcePinnedTag>
    {
    }
}
