/*
 * Cancellable asynchronous start and stop, with IsStarted telling whether the instance is
 * currently started.
 */
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Contract.Connections.Query
{
    public interface IStartStopAble
    {
        Task StartAsync(CancellationToken token);
        Task StopAsync(CancellationToken token);
        bool IsStarted { get; }
    }
}
