/*
 * Prepares a migration run. It resolves the source, temporary-copy and target database paths from
 * app settings and fails early if the source file is missing. It then checks the source database,
 * registers a MigrateConfiguration in the container, copies the source into the data directory
 * with progress reporting, and points the settings at a fresh SQLite file. After a completed
 * migration, StopAsync moves that file next to the source and may delete the source. The path
 * fields are set in StartAsync and read in StopAsync, so StartAsync must run first.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.StartupServices;
using ManicTime.Client.Win.Migrator.Infrastructure;
using ManicTime.Client.Win.Migrator.Infrastructure.ConsoleWriting;
using Shared.Storage.Sqlite;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate
{
    public class MigrateConfigurationStartupService: IStartupService
    {
        private const string _sourceDatabaseFileName = "ManicTime.sdf";
        private const string _tempDatabaseFileName = "ManicTimeCore.db";
        private readonly GlobalAppSettings _appSettings;
        private readonly ISqliteConnectionStringFactory _sqliteConnectionStringFactory;
        private readonly IContainer _container;
        private readonly ProgressReport _progressReport;
        private readonly TempFileHandler _tempFileHandler;
        private string _databasePath;
        private string _temporaryExportDatabasePath;
        private string _targetDatabasePath;
        private string _temporaryTargetDatabasePath;
        private string _databasePassword;

        public MigrateConfigurationStartupService(GlobalAppSettings appSettings, ISqliteConnectionStringFactory sqliteConnectionStringFactory, IContainer container, ProgressReport progressReport, TempFileHandler tempFileHandler)
        {
            _appSettings = appSettings;
            _sqliteConnectionStringFactory = sqliteConnectionStringFactory;
            _container = container;
            _progressReport = progressReport;
            _tempFileHandler = tempFileHandler;
        }

        public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            var settingsSnapshot = _appSettings.GetCurrent();
            // A configured tracked-data path replaces the default file name. Path.Combine returns
            // that value unchanged if it is rooted; otherwise it ends up inside the source data
            // directory.
            var databaseFileName = settingsSnapshot.GetValue(As.TrackedDataDatabasePath)?.ToString() ?? _sourceDatabaseFileName;
            _databasePath = Path.Combine(settingsSnapshot.GetSourceDataDirectory(), databaseFileName);
            // Temporary files live in the data directory, not the source directory, and carry the
            // suffix added by GetTemporaryFilePath.
            _temporaryExportDatabasePath = Path.Combine(settingsSnapshot.GetDataDirectory(), GetTemporaryFilePath(databaseFileName));
            _targetDatabasePath = Path.Combine(settingsSnapshot.GetSourceDataDirectory(), _tempDatabaseFileName);
            _temporaryTargetDatabasePath = Path.Combine(settingsSnapshot.GetDataDirectory(), GetTemporaryFilePath(_tempDatabaseFileName));
            // This stays null when no password setting exists, and it is passed on unchanged.
            _databasePassword = settingsSnapshot.GetValue(As.DatabasePassword)?.ToString();

            if (!File.Exists(_databasePath))
            {
                ConsoleHelper.Write(new ConsoleEntry.Error(ConsoleMessages.SourceDatabaseNotFoundPrefix + _databasePath + ConsoleMessages.SourceDatabaseNotFoundSuffix));
                return StartupServiceStartResult.Failed;
            }

            var configuration = new MigrateConfiguration(_databasePath, _databasePassword);

            // Verification runs synchronously, before the configuration is registered and before
            // any file is copied.
            VerifySourceDatabase(configuration, cancellationToken);

            var builder = new ContainerBuilder();
            builder.RegisterInstance(configuration);
            // Update adds the registration to the already-built container, so services resolved
            // later can take a MigrateConfiguration.
            builder.Update(_container);

            ConsoleHelper.Write(new ConsoleEntry.Info(ConsoleMessages.SourceDatabaseVerified));

            using (ConsoleHelper.Block(ConsoleMessages.CopyingSourceDatabase, null))
            {
                // The progress total is the source file size in bytes.
                var progress = _progressReport.GetReporter(new FileInfo(_databasePath).Length, 100);

                if (!Directory.Exists(settingsSnapshot.GetDataDirectory()))
                {
                    Directory.CreateDirectory(settingsSnapshot.GetDataDirectory());
                }

                await FileHelper.CopyAsync(_databasePath, _temporaryExportDatabasePath, true, progress, cancellationToken).ConfigureAwait(false);
            }

            // A cancellation during the copy stops here, before any settings are changed.
            cancellationToken.ThrowIfCancellationRequested();

            // Any leftover file from an earlier run is removed, so the new connection string
            // points at a path with no existing database.
            if (File.Exists(_temporaryTargetDatabasePath))
            {
                File.Delete(_temporaryTargetDatabasePath);
            }

            var connectionString = _sqliteConnectionStringFactory.Create(_temporaryTargetDatabasePath, "", true);

            // Getting the updater ignores cancellation, but SaveAsync still honours the caller's
            // token.
            using (var updater = await _appSettings.GetUpdaterAsync(CancellationToken.None).ConfigureAwait(false))
            {
                updater.SetOptionalValue(As.DatabaseProvider, As.SqliteDatabaseProvider);
                updater.SetOptionalValue(As.ConnectionString, connectionString);
                await updater.SaveAsync(cancellationToken).ConfigureAwait(false);
            }

            return StartupServiceStartResult.Started;
        }

        private void VerifySourceDatabase(MigrateConfiguration configuration, CancellationToken cancellationToken)
        {
            SqlCeDatabaseChecker.Check(SqlCeConnectionStrings.Create(configuration.SourceDatabasePath, configuration.DatabasePassword), cancellationToken);
        }

        /// <summary>
        /// Only a completed migration moves or deletes files; otherwise this just ends error
        /// reporting. File.Move throws if a file already exists at the target path.
        /// </summary>
        public Task StopAsync(CancellationToken cancellationToken)
        {
            if (MigrationResult.Completed)
            {
                var settingsSnapshot = _appSettings.GetCurrent();
                ConsoleHelper.Write(new ConsoleEntry.Info(ConsoleMessages.MovingTargetDatabase));
                File.Move(_temporaryTargetDatabasePath, _targetDatabasePath);

                // The source file is deleted only when no custom tracked-data path is configured,
                // so a custom database file is always left in place.
                if (string.IsNullOrEmpty((string)settingsSnapshot.GetValue(As.TrackedDataDatabasePath)))
                {
                    ConsoleHelper.Write(new ConsoleEntry.Info(ConsoleMessages.DeletingSourceDatabase));
                    File.Delete(_databasePath);
                }

                ConsoleHelper.Write(new ConsoleEntry.Info(ConsoleMessages.MigrationCompleted));
            }

            // This runs whether or not the migration completed.
            _progressReport.EndTimeTrackingErrorReporting();

            return Task.FromResult(true);
        }

        private string GetTemporaryFilePath(string fileName)
        {
            // Appends a fixed suffix to whatever path the handler returns; for example, "x.db"
            // becomes "<handler path for x.db>.export.data".
            return _tempFileHandler.GetTemporaryFilePath(fileName) + ".export.data";
        }
    }
}
