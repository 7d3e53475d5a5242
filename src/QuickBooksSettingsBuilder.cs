/*
 * Builds target QuickBooks settings from the export settings read from the source database. It
 * copies four fields across and returns null when the source has none.
 */
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.QuickBooksExport;
using Shared.Storage.QuickBooksSettings;

internal class QuickBooksSettingsBuilder
{
    public static QuickBooksSettings BuildSettings(
        SourceDatabaseReader reader, CancellationToken cancellationToken)
    {
        SourceQuickBooksExportSettings settings =
            reader.GetQuickBooksExportSettings(cancellationToken);

        // Callers get null rather than an empty settings object and must handle that case.
        if (settings == null)
            return null;

        var quickBooksSettings = new QuickBooksSettings();

        quickBooksSettings.PayrollItemField =
            settings.PayrollItemItem;

        quickBooksSettings.ProjectField =
            settings.JobItem;

        // The project-level flag is taken from the source's item-under-job value.
        quickBooksSettings.ProjectLevel =
            settings.IsItemUnderJob;

        quickBooksSettings.ServiceItemField =
            settings.ServiceItemItem;

        return quickBooksSettings;
    }
}
