/*
 * Saves the settings by always creating a new document, in a transaction of its own, rather than
 * updating an existing one. When no configuration is registered for the type, the id comes from
 * the sequence and the key is that id.
 */
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace Shared.Storage.QuickBooksSettings
{
    /// <summary>
    /// Writes the migrated accounting-export settings into the document store.
    /// </summary>
    public class QuickBooksSettingsDatabase
    {
        private readonly DocumentDatabase documentDatabase;

        public QuickBooksSettingsDatabase(DocumentDatabase documentDatabase)
        {
            this.documentDatabase = documentDatabase;
        }

        public async Task SaveAsync(QuickBooksSettings quickBooksSettings, CancellationToken cancellationToken)
        {
            await documentDatabase.CreateAsync(quickBooksSettings, cancellationToken).ConfigureAwait(false);
        }
    }
}
