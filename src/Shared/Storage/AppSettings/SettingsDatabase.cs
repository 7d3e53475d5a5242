using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared;
using Shared.Storage.DocumentDb;

namespace Shared.Storage.AppSettings
{
    /// <summary>
    /// Writes the migrated application settings into the document store as one document.
    /// </summary>
    public class SettingsDatabase
    {
        private readonly DocumentDatabase documentDatabase;

        public SettingsDatabase(DocumentDatabase documentDatabase)
        {
            this.documentDatabase = documentDatabase;
        }

        public async Task Save(DynamicSettings settings, CancellationToken cancellationToken)
        {
            await documentDatabase.CreateAsync(settings, cancellationToken).ConfigureAwait(false);
        }
    }
}
