using System.Dynamic;
using Newtonsoft.Json;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource.ServerTags
{
    public static class ServerTagsHelper
    {
        /// <summary>
        /// Returns null when the source belongs to a server other than the primary one, so the
        /// caller can drop that instance.
        /// </summary>
        public static SourceTagSourceInstanceDocument MigrateDocument(
            SourceTagSourceInstanceDocument document,
            MigrationInfo migrationInfo)
        {
            var serverTagSourceSettings = JsonConvert.DeserializeObject<SourceServerTagSourceSettings>(document.SerializedSettings);

            if (migrationInfo.PrimarySourceServerId != serverTagSourceSettings.ServerId)
            {
                return null;
            }

            // Settings are rebuilt from scratch with an empty string, so no server-specific value
            // from the old settings is carried over.
            var newServerTagSourceSettings = new ServerTagSourceSettings(string.Empty);
            document.SerializedSettings = JsonConvert.SerializeObject(newServerTagSourceSettings);

            return document;
        }
    }
}
