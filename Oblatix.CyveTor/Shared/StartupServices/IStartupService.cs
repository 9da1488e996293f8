using System.Threading;
using System.Threading.Tasks;

namespace Oblatix.CyveTor.Shared.StartupServices
{
    /// <summary>
    /// A step of the program's start; each step is stopped when the program ends.
    /// </summary>
    public interface IStartupService
    {
        Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken);

        Task StopAsync(CancellationToken cancellationToken);
    }
}
