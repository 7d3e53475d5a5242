/*
 * Wraps one in-memory settings source. A snapshot reads the DynamicSettings instance the source
 * held when the snapshot was taken. An updater builds new copies, and on save it swaps the
 * source's instance, so earlier snapshots keep their old values. SaveAsync calls the source's
 * update hook first when the source has one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Oblatix.ManicTime.Shared.AppSettings
{
    /// <summary>
    /// The program-wide settings: read through snapshots, changed through an updater.
    /// </summary>
    public class GlobalAppSettings
    {
        readonly MemorySettingsSource source;

        public GlobalAppSettings(MemorySettingsSource source)
        {
            this.source = source;
        }

        public IGlobalAppSettingsSnapshot GetCurrent()
        {
            return new Snapshot(source.Settings);
        }

        public IGlobalAppSettingsSnapshot AsGlobalAppSettingsSnapshot()
        {
            return GetCurrent();
        }

        public Task<Updater> GetUpdaterAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(new Updater(source));
        }

        class Snapshot : IGlobalAppSettingsSnapshot
        {
            readonly DynamicSettings settings;

            public Snapshot(DynamicSettings settings)
            {
                this.settings = settings;
            }

            public object GetValue(string key)
            {
                return settings.GetValue(key);
            }

            public string GetSourceDataDirectory()
            {
                return (string)settings.GetValue(As.SourceDataDirectory);
            }

            public string GetDataDirectory()
            {
                return (string)settings.GetValue(As.DataDirectory);
            }
        }

        /// <summary>
        /// Collects changes; SaveAsync hands them to the source, and nothing changes before that.
        /// </summary>
        public class Updater : IDisposable
        {
            readonly MemorySettingsSource source;
            DynamicSettings settings;

            public Updater(MemorySettingsSource source)
            {
                this.source = source;
                // The updater starts from the settings current at this moment. SaveAsync writes
                // this whole copy back, so a save made by another updater after this point is
                // replaced.
                settings = source.Settings;
            }

            public void SetValue(string key, object value)
            {
                // Set returns a new instance, so nothing the source or a snapshot holds changes
                // here.
                settings = settings.Set(key, value);
            }

            /// <summary>
            /// A null value leaves the setting as it is.
            /// </summary>
            public void SetOptionalValue(string key, object value)
            {
                if (value != null)
                {
                    SetValue(key, value);
                }
            }

            public async Task SaveAsync(CancellationToken cancellationToken)
            {
                var updater = source as IDynamicSettingsSourceUpdater;
                if (updater != null)
                {
                    // If the hook throws or is cancelled, the assignment below never runs and the
                    // source keeps its old settings.
                    await updater.UpdateAsync(settings, cancellationToken).ConfigureAwait(false);
                }
                source.Settings = settings;
            }

            /// <summary>
            /// Disposing without calling SaveAsync discards the collected changes.
            /// </summary>
            public void Dispose()
            {
            }
        }
    }
}
