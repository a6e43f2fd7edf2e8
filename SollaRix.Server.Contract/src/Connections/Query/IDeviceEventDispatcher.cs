/*
 * Handles one device event asynchronously and returns a DispatchResult.
 */
using System.Threading.Tasks;

namespace SollaRix.Server.Contract.Connections.Query
{
    public interface IDeviceEventDispatcher
    {
        Task<DispatchResult> HandleAsync(IDeviceEvent @event);
    }
}
