namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.PinnedTags
{
    /// <summary>
    /// One pinned tag combination as the source keeps it.
    /// </summary>
    public class SourcePinnedTag
    {
        public string[] Tags { get; set; }

        public string Notes { get; set; }

        public bool IsBillable { get; set; }

        public int PinIndex { get; set; }
    }
}
