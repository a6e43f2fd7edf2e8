using SollaRix.Server.Contract.Connections.Discovery;
using SollaRix.Server.Contract.Connections.Query;

namespace SollaRix.Server.Contract.Connections;

/// <summary>
/// The controllers found on the network (by SSDP). It is started once the registered devices are
/// started, and keeps the list of devices found so far.
/// </summary>
public interface IDiscoveredDevicesCollection : IStartStopAble
{
    IReadOnlyCollection<DiscoveredDevice> DiscoveredDevices { get; }
}
