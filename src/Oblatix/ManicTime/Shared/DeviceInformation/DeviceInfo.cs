namespace Oblatix.ManicTime.Shared.DeviceInformation
{
    /// <summary>
    /// The device the target database belongs to; EnvironmentId names it in the environment document.
    /// </summary>
    public class DeviceInfo
    {
        public DeviceInfo(string environmentId)
        {
            EnvironmentId = environmentId;
        }

        public string EnvironmentId { get; }
    }
}
