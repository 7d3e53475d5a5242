/*
 * Supplies device information whose environment id is made fresh on each call, as a GUID written
 * as 32 hex digits with no hyphens.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared.DeviceInformation;

namespace Oblatix.ManicTime.Shared.SystemInformation
{
    public class SystemEnvironment
    {
        /// <summary>
        /// A new environment id for each target database.
        /// </summary>
        public Task<DeviceInfo> GetDeviceInfoAsync(CancellationToken cancellationToken)
        {
            // A cancelled token throws before any id is made.
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(new DeviceInfo(Guid.NewGuid().ToString("N")));
        }
    }
}
