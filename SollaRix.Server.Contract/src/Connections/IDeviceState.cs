/*
 * Disposable state of one controller: temperature and CPU, RAM and disk readings, type, name,
 * instance id, connection state and channel connections. Device events go in through
 * ProcessDeviceEventAsync, and ConnectionStateChanges lets observers subscribe to a stream of
 * IDeviceState values.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using SollaRix.Server.Contract.Connections.Query;

namespace SollaRix.Server.Contract.Connections
{
    public interface IDeviceState : IDisposable
    {
        decimal DeviceTemperature { get; }
        decimal CpuTemperature { get; }
        decimal CpuUsage { get; }
        decimal RamUsage { get; }
        decimal HddUsage { get; }        
        bool IsConnected { get; }
        ControllerType Type { get; }
        ControllerConnectionState ConnectionState { get; }
        IReadOnlyCollection<IChannelConnection> Connections { get; }
        Task ProcessDeviceEventAsync(IDeviceEvent deviceEvent);
        IObservable<IDeviceState> ConnectionStateChanges { get; }
        Guid InstanceId { get; }
        string Name { get; }
    }
}
