/*
 * Saves the migrated recent searches as one document through the injected document database;
 * unlike the change-log index writes, the call passes no transaction.
 */
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch
{
    /// <summary>
    /// Writes the migrated recent searches into the document store as one document.
    /// </summary>
    public class RecentSearchesDatabase
    {
        private readonly DocumentDatabase documentDatabase;

        public RecentSearchesDatabase(DocumentDatabase documentDatabase)
        {
            this.documentDatabase = documentDatabase;
        }

        public async Task SaveAsync(RecentSearches recentSearches, CancellationToken cancellationToken)
        {
            // The whole list goes in one CreateAsync call, and an empty list is still passed on.
            await documentDatabase.CreateAsync(recentSearches, cancellationToken).ConfigureAwait(false);
        }
    }
}
