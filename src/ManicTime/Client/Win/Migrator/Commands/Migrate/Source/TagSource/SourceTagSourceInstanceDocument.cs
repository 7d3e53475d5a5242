namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    /// <summary>
    /// A configured tag source instance; its settings stay as a serialized string and are not
    /// parsed here.
    /// </summary>
    public class SourceTagSourceInstanceDocument
    {
        public string ServiceProviderId { get; set; }

        public string Name { get; set; }

        public string[] StartingTags { get; set; }

        public bool IsApprovedTagSource { get; set; }

        /// <summary>
        /// Kept as raw text, so its format depends on the ServiceProviderId.
        /// </summary>
        public string SerializedSettings { get; set; }

        public int DocumentId { get; set; }

        /// <summary>
        /// SerializedSettings parsed once when the migration takes the document up (typed for the
        /// kinds a handler rebuilds); a handler replaces it with the target's settings.
        /// </summary>
        public object Settings { get; set; }
    }
}
