/*
 * Holds the recent searches as one sequence, which stays null until set.
 */
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.RecentSearch
{
    public class SourceRecentSearches
    {
        public IEnumerable<SourceRecentSearch> Searches{ get; set; }
    }
}
