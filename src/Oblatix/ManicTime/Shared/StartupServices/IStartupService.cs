using System.Threading;
using System.Threading.Tasks;

namespace Oblatix.ManicTime.Shared.StartupServices
{
    /// <summary>
    /// One step of the program's start: started in registration order, stopped when the run ends.
    /// </summary>
    public interface IStartupService
    {
        Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken);

        Task StopAsync(CancellationToken cancellationToken);
    }
}
