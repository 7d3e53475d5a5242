/*
 * Rewrites a source FreshBooks tag source document in place into the target settings shape.
 * MigrateDocument casts the document's Settings to the source FreshBooks settings and copies every
 * setting across field by field. It attaches all daily per-project documents read from the source
 * database, each with its Index rebuilt from Date and ProjectId. It then stores the result back as
 * dynamic settings and returns the same document instance.
 */
using System.Dynamic;
using System.Linq;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks
{
    public static class FreshBooksHelper
    {
        public static SourceTagSourceInstanceDocument MigrateDocument(
            SourceTagSourceInstanceDocument document,
            SourceDatabaseReader sourceDatabaseReader,
            CancellationToken cancellationToken)
        {
            // The cast throws if Settings is not the source FreshBooks settings type.
            var freshBooksTagSourceSettings = (SourceFreshBooksTagSourceSettings) document.Settings;

            // Every daily per-project document the reader returns is attached here; none are
            // filtered by this tag source instance.
            var documents = sourceDatabaseReader.GetFreshBooksDailyTimeEntryPerProjectDocuments(cancellationToken);

            var settings = new FreshBooksTagSourceSettings
            {
                FreshBooksOAuthCredentials = freshBooksTagSourceSettings.FreshBooksOAuthCredentials,
                ProjectModelItems = freshBooksTagSourceSettings.ProjectModelItems,
                LastWorkUpdateFrom = freshBooksTagSourceSettings.LastWorkUpdateFrom,
                LastWorkUpdateTo = freshBooksTagSourceSettings.LastWorkUpdateTo,
                EnableRounding = freshBooksTagSourceSettings.EnableRounding,
                NeverRoundToZero = freshBooksTagSourceSettings.NeverRoundToZero,
                RoundingPrecisionInMinutes = freshBooksTagSourceSettings.RoundingPrecisionInMinutes,
                RoundingOption = freshBooksTagSourceSettings.RoundingOption,
                GroupByOption = freshBooksTagSourceSettings.GroupByOption,
                Documents = documents
                    .Select(
                        freshBooksDailyTimeEntryPerProjectDocument => new FreshBooksDailyTimeEntryPerProjectDocument
                        {
                            PluginOwnedTimeEntryIds = freshBooksDailyTimeEntryPerProjectDocument.PluginOwnedTimeEntryIds,
                            Index = string.Concat(
                                freshBooksDailyTimeEntryPerProjectDocument.Date,
                                ",",
                                freshBooksDailyTimeEntryPerProjectDocument.ProjectId)
                        })
                    .ToArray()
            };

            // Settings is overwritten, so the caller's document now carries the target settings,
            // and the returned reference is that same object.
            document.Settings = settings.ToDynamic();

            return document;
        }
    }
}
