namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks
{
    /// <summary>
    /// The FreshBooks time entries the plug-in made for one project on one day (JSON in SyncData).
    /// </summary>
    public class SourceFreshBooksDailyTimeEntryPerProjectDocument
    {
        public string Date { get; set; }

        public string ProjectId { get; set; }

        public string[] PluginOwnedTimeEntryIds { get; set; }

        public bool IsConnected { get; set; }
    }
}
