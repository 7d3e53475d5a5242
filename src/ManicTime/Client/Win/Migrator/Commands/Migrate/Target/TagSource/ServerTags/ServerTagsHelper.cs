/*
 * Converts a server tag source document for the target, or returns null when its product type
 * differs from the migration's. A kept document gets new server settings built from an empty
 * string.
 */
using System.Dynamic;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource.ServerTags
{
    public static class ServerTagsHelper
    {
        public static SourceTagSourceInstanceDocument MigrateDocument(
            SourceTagSourceInstanceDocument document,
            MigrationInfo migrationInfo)
        {
            var serverTagSourceSettings = (SourceServerTagSourceSettings) document.Settings;

            if (migrationInfo.ProductType != serverTagSourceSettings.ProductType)
            {
                return null;
            }

            var newServerTagSourceSettings = new ServerTagSourceSettings(string.Empty);
            // The old settings are discarded entirely. Only ProductType was read from them, and
            // nothing else carries over.
            document.Settings = newServerTagSourceSettings.ToDynamic();

            return document;
        }
    }
}
