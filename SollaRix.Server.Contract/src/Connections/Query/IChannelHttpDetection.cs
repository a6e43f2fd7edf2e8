/*
 * Asynchronously detects channels over HTTP and returns a mutable list of ConnectionStatus
 * entries.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using SollaRix.Server.Contract.Connections.Query.DeviceInterface;

namespace SollaRix.Server.Contract.Connections.Query
{
    public interface IChannelHttpDetection
    {
        Task<IList<ConnectionStatus>> DetectChannelsViaHttpAsync();
    }
}
