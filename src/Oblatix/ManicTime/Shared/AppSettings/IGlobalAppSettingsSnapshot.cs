namespace Oblatix.ManicTime.Shared.AppSettings
{
    /// <summary>
    /// The global settings as they were when the snapshot was taken.
    /// </summary>
    public interface IGlobalAppSettingsSnapshot
    {
        object GetValue(string key);

        string GetSourceDataDirectory();

        string GetDataDirectory();
    }
}
