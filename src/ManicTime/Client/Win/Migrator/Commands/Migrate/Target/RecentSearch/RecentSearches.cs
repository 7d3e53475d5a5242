using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch
{
    /// <summary>
    /// All recent searches kept as one document, in source order.
    /// </summary>
    public class RecentSearches
    {
        public List<RecentSearchItem> Searches { get; set; }

        public RecentSearches(List<RecentSearchItem> searches)
        {
            Searches = searches;
        }
    }
}
