using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.QuickBooksExport;
using Shared.Storage.QuickBooksSettings;

/// <summary>
/// Copies accounting-export settings read from the old database into the shape the new storage
/// keeps.
/// </summary>
internal class QuickBooksSettingsBuilder
{
    public static QuickBooksSettings BuildSettings(
        SourceDatabaseReader reader, CancellationToken cancellationToken)
    {
        SourceQuickBooksExportSettings settings =
            SourceQuickBooksExportSettings.getSettings(reader, cancellationToken);

        // A null here means the source has no settings to copy; callers get null rather than an
        // empty settings object.
        if (settings == null)
            return null;

        // Every field is copied as is, with no conversion or defaults, so values keep the meaning
        // they had in the source.
        var quickBooksSettings = new QuickBooksSettings();

        quickBooksSettings.CustomerField =
            settings.CustomerField;

        quickBooksSettings.ExportMode =
            settings.ExportMode;

        quickBooksSettings.ExportModifiers =
            settings.ExportModifiers;

        quickBooksSettings.IntegrationType =
            settings.IntegrationType;

        quickBooksSettings.PayrollItemField =
            settings.PayrollItemField;

        quickBooksSettings.ProjectField =
            settings.ProjectField;

        quickBooksSettings.ProjectLevel =
            settings.ProjectLevel;

        quickBooksSettings.ServiceItemField =
            settings.ServiceItemField;

        quickBooksSettings.TagField =
            settings.TagField;

        quickBooksSettings.TimeSplit =
            settings.TimeSplit;

        quickBooksSettings.TimezoneKind =
            settings.TimezoneKind;

        quickBooksSettings.TimezoneOffset =
            settings.TimezoneOffset;

        quickBooksSettings.Version =
            settings.Version;

        return quickBooksSettings;
    }
}
