/*
 * Holds the state shared by every part of the partial MigrationStartupService: one reader over the
 * source database and the target stores that the migration steps write to. All of it is set once
 * in the constructor and never reassigned, so each step sees the same reader and stores. Each
 * store except the reader comes from the caller, which decides their lifetimes.
 */
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.StartupServices;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource;
using Shared.Storage.AppSettings;
using Shared.Storage.DocumentDb;
using Shared.Storage.QuickBooksSettings;
using Shared.Storage.Sqlite;
using Shared.Storage.Timesheets;

internal partial class MigrationStartupService : IStartupService
{
    /// <summary>
    /// The only source of source data for every step, built here from the configuration rather than
    /// injected.
    /// </summary>
    private readonly SourceDatabaseReader sourceReader;
    private readonly TargetCoreDatabase targetCoreDatabase;
    /// <summary>
    /// Opens the target's transactions; the timeline and sequence steps each begin their own
    /// transaction on it.
    /// </summary>
    private readonly ISqliteDatabaseProvider targetDatabase;
    /// <summary>
    /// The target's document store, which takes tag shortcuts and pinned tags as one document each.
    /// </summary>
    private readonly SqlDocumentDatabase documentDatabase;
    private readonly DatabaseImporter databaseImporter;
    private readonly GlobalAppSettings globalAppSettings;
    private readonly ProgressReport progressReport;
    /// <summary>
    /// Turns secrets such as server passwords into a protected form before they are stored in the
    /// target.
    /// </summary>
    private readonly MigrationLogic migrationLogic;
    private readonly StatisticsDatabase statisticsTarget;
    private readonly TimesheetDatabase timesheetTarget;
    private readonly LastActiveTagDatabase activeTagTarget;
    private readonly RecentSearchesDatabase recentSearchStorage;
    private readonly QuickBooksSettingsDatabase quickBooksSettingsStorage;
    private readonly SettingsDatabase settingsStorage;
    private readonly TagSourceInstanceDatabase tagSourceStorage;
    private readonly TagCombinationListDatabase tagCombinationStorage;

    /// <summary>
    /// Every argument except the configuration is stored as given. The configuration itself is not
    /// kept: only its path and password are used.
    /// </summary>
    public MigrationStartupService(MigrateConfiguration configuration, TargetCoreDatabase targetCoreDatabase, ISqliteDatabaseProvider targetDatabase,
        SqlDocumentDatabase documentDatabase, DatabaseImporter databaseImporter, GlobalAppSettings globalAppSettings, ProgressReport progressReport,
        MigrationLogic migrationLogic, StatisticsDatabase statisticsTarget, TimesheetDatabase timesheetTarget, LastActiveTagDatabase activeTagTarget,
        RecentSearchesDatabase recentSearchStorage, QuickBooksSettingsDatabase quickBooksSettingsStorage, SettingsDatabase settingsStorage,
        TagSourceInstanceDatabase tagSourceStorage, TagCombinationListDatabase tagCombinationStorage)
    {
        // The path and password are used only here, so a later change to the configuration does
        // not reach the reader.
        this.sourceReader = new SourceDatabaseReader(configuration.SourceDatabasePath, configuration.DatabasePassword);
        this.targetCoreDatabase = targetCoreDatabase;
        this.targetDatabase = targetDatabase;
        this.documentDatabase = documentDatabase;
        this.databaseImporter = databaseImporter;
        this.globalAppSettings = globalAppSettings;
        this.progressReport = progressReport;
        this.migrationLogic = migrationLogic;
        this.statisticsTarget = statisticsTarget;
        this.timesheetTarget = timesheetTarget;
        this.activeTagTarget = activeTagTarget;
        this.recentSearchStorage = recentSearchStorage;
        this.quickBooksSettingsStorage = quickBooksSettingsStorage;
        this.settingsStorage = settingsStorage;
        this.tagSourceStorage = tagSourceStorage;
        this.tagCombinationStorage = tagCombinationStorage;
    }
}
