namespace ManicTime.Client.Win.Migrator.Commands.Migrate
{
    public partial class MigrationInfo
    {
        /// <summary>
        /// When the source's servers were taken over, in seconds since 1970 (UTC); null until then.
        /// </summary>
        public int? ServersImportedDateTime { get; set; }
    }
}
