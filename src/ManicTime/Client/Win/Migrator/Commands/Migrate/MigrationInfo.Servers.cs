namespace ManicTime.Client.Win.Migrator.Commands.Migrate
{
    public partial class MigrationInfo
    {
        /// <summary>
        /// When the source's servers were taken over, in seconds since 1970 (UTC); null until then.
        /// </summary>
        public int? ServersImportedDateTime { get; set; }

        /// <summary>
        /// The product type the source settings name (0 when they name none); server tag sources
        /// recorded for another one are dropped.
        /// </summary>
        public int ProductType { get; set; }
    }
}
