using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Discovery;
using SollaRix.Server.Domain.Controller.Discovery;

namespace SollaRix.Server.Devices;

/// <summary>
/// The controllers the SSDP discovery (IControllerDiscovery) has found, as the event-sourced
/// device context names them.
/// </summary>
public class DiscoveredDevicesCollection(IControllerDiscovery discovery) : IDiscoveredDevicesCollection
{
    public bool IsStarted { get; private set; }

    public IReadOnlyCollection<DiscoveredDevice> DiscoveredDevices => discovery.GetDevices()
        .Select(tester => new DiscoveredDevice(tester.Id, 0)
        {
            Name = tester.Name,
            ControllerVersion = tester.Version,
            ConnectedServerName = tester.ServerName,
            IsConnectedToServer = !string.IsNullOrEmpty(tester.ServerName),
            DeviceUrl = tester.NetworkAddresses.Select(address => new Uri($"{(tester.SecureConnection ? "https" : "http")}://{address}")).FirstOrDefault()!
        })
        .ToList();

    public Task StartAsync(CancellationToken token)
    {
        IsStarted = true;
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken token)
    {
        IsStarted = false;
        return Task.CompletedTask;
    }
}
