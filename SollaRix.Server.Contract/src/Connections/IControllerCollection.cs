/*
 * Registry of device connections keyed by device id, startable and stoppable. A connection Uri can
 * be checked with CheckConnectionAsync and registered, which yields an IDeviceConnection; that
 * connection is then found by device id through GetConnection or ConnectionExists and removed with
 * UnregisterDeviceAsync. Instance ids are checked separately, and DevicesState exposes a
 * SystemDevicesState.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.State;

namespace SollaRix.Server.Contract.Connections
{
    public interface IControllerCollection : IStartStopAble
    {
        Task<bool> CheckConnectionAsync(Uri connectionUri, CancellationToken token);
        Task<IDeviceConnection> RegisterDeviceAsync(Guid deviceId, Uri connectionUri, string controllerName, ControllerType type, bool resetOnStart, CancellationToken token);
        IDeviceConnection GetConnection(Guid deviceId);
        bool ConnectionExists(Guid deviceId);
        bool InstanceIdExists(Guid instanceId);
        Task UnregisterDeviceAsync(Guid deviceId);        
        SystemDevicesState DevicesState { get; }
    }
}
