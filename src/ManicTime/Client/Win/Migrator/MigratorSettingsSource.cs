/*
 * Keeps migrator settings in memory, and on update marks the passed settings as forced defaults.
 */
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.AppSettings;

namespace ManicTime.Client.Win.Migrator
{
    public class MigratorSettingsSource : MemorySettingsSource, IDynamicSettingsSourceUpdater
    {
        public MigratorSettingsSource(DynamicSettings settings)
            : base(settings)
        {
        }
        public Task UpdateAsync(DynamicSettings settings, CancellationToken cancellationToken)
        {
            // Completes at once, with no I/O; the passed settings object is changed, not the
            // source's own.
            settings.ForceAsDefault = true;
            return Task.FromResult(true);
        }

    }
}
