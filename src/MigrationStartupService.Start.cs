/*
 * Runs the startup migration as a fixed sequence: prepare the source database, load migration
 * info, collect source timelines, migrate, then mark migration completed. One MigrationInfo
 * instance is passed to the last three steps. Preparation may save the source instance name to
 * global settings, then imports the source database into the target inside a committed
 * transaction.
 */
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared.StartupServices;
using ManicTime.Client.Win.Migrator.Commands.Migrate;

internal partial class MigrationStartupService : IStartupService
{
    public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
    {
        var migration = new MigrationInfo();

        await this.PrepareSourceDatabaseAsync(cancellationToken).ConfigureAwait(false);
        await this.LoadMigrationInfoAsync(migration, cancellationToken).ConfigureAwait(false);
        await this.GetSourceTimelinesAsync(migration, cancellationToken).ConfigureAwait(false);
        await this.MigrateAsync(migration, cancellationToken).ConfigureAwait(false);
        // Reached only if every awaited step returns; an exception or cancellation skips it.
        MigrationStatus.SetCompleted(true);

        return StartupServiceStartResult.Success;
    }

    private async Task PrepareSourceDatabaseAsync(CancellationToken cancellationToken)
    {
        using (DisposableFactory.Create(StringResourceLoader.LookupString(13240), null))
        {
            var sourceSettings = this.sourceReader.GetDatabaseSettings(cancellationToken);

            // Without source settings there is nothing to import, so settings and the target stay
            // untouched.
            if (sourceSettings == null)
            {
                Logger.DebugWrite(StringResourceLoader.LookupString(13225));
                return;
            }

            var isLocationStored = sourceSettings.IsDefaultInstanceName;
            // Stored when the name is non-empty and either explicitly non-default (false), or the
            // flag is null and the name equals the current default location; a true flag never
            // stores.
            var storeLocation = !string.IsNullOrEmpty(sourceSettings.InstanceName)
                && (isLocationStored == false
                    || (!isLocationStored.HasValue && sourceSettings.InstanceName == DatabaseLocations.Current.DefaultLocation));

            if (storeLocation)
            {
                using (var updater = await this.globalAppSettings.GetUpdaterAsync(cancellationToken).ConfigureAwait(false))
                {
                    updater.SetValue(StringResourceLoader.LookupString(13174), sourceSettings.InstanceName);
                    await updater.SaveAsync(cancellationToken).ConfigureAwait(false);
                }
            }

            using (var transaction = await this.targetDatabase.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
            {
                await this.databaseImporter.ImportAsync(transaction, sourceSettings.DatabaseId, cancellationToken).ConfigureAwait(false);
                // Commit runs only after the import returns, so a failed import never reaches it.
                transaction.Commit();
            }
        }
    }
}
