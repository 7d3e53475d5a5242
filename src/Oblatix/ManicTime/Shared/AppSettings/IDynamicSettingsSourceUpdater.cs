using System.Threading;
using System.Threading.Tasks;

namespace Oblatix.ManicTime.Shared.AppSettings
{
    /// <summary>
    /// A settings source that is told of every saved change before the change takes effect.
    /// </summary>
    public interface IDynamicSettingsSourceUpdater
    {
        Task UpdateAsync(DynamicSettings settings, CancellationToken cancellationToken);
    }
}
