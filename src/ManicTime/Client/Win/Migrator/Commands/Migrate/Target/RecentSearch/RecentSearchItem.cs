namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch
{
    /// <summary>
    /// One recent search and the key of the target timeline it was run on.
    /// </summary>
    public class RecentSearchItem
    {
        public string SearchText { get; set; }

        public string TimelineKey { get; set; }

        public RecentSearchItem(string searchText, string timelineKey)
        {
            SearchText = searchText;
            TimelineKey = timelineKey;
        }
    }
}
