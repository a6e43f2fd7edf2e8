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

    private static readonly TimeSpan SearchInterval = TimeSpan.FromMinutes(1);
    private CancellationTokenSource? _searching;

    /// <summary>
    /// Starts searching (StartDeviceSaga starts the collection once the read models are live).
    /// </summary>
    public Task StartAsync(CancellationToken token)
    {
        if (IsStarted)
            return Task.CompletedTask;
        IsStarted = true;
        _searching = new CancellationTokenSource();
        _ = SearchWhileStartedAsync(_searching.Token);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Searches at once and then every minute (as often as the testers announce themselves), so the
    /// list holds the testers on the network without a client asking for a search.
    /// </summary>
    private async Task SearchWhileStartedAsync(CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            await discovery.SearchAsync(token).ConfigureAwait(false);
            try
            {
                await Task.Delay(SearchInterval, token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                return;
            }
        }
    }

    public Task StopAsync(CancellationToken token)
    {
        IsStarted = false;
        _searching?.Cancel();
        return Task.CompletedTask;
    }
}
