namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    /// <summary>
    /// Settings for a tag source whose tags come from a server, linked by server id.
    /// </summary>
    public class SourceServerTagSourceSettings
    {
        public int ServerId { get; set; }

        /// <summary>
        /// The product type the source was recorded for (see MigrationInfo.ProductType).
        /// </summary>
        public int ProductType { get; set; }
    }
}
