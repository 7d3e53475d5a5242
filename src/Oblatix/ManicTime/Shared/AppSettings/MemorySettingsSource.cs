namespace Oblatix.ManicTime.Shared.AppSettings
{
    /// <summary>
    /// Settings kept in memory only.
    /// </summary>
    public class MemorySettingsSource
    {
        public MemorySettingsSource(DynamicSettings settings)
        {
            Settings = settings;
        }

        public DynamicSettings Settings { get; set; }
    }
}
