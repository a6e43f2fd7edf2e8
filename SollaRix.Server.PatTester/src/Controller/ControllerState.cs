/*
 * Holds the live state of one controller and turns the tester's sync events into it. The
 * connection steps call ChangeConnectionState, while ProcessDeviceEventAsync applies statistics,
 * temperature, instance id, channel lists and per-channel updates. Both then push the whole state
 * object to ConnectionStateChanges, so subscribers read current values rather than a delta.
 * Channels are kept in a concurrent dictionary keyed by connection id, and per-channel events only
 * take effect for channels a channel list has already added. ChangeName alters the name without
 * publishing.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Reactive.Subjects;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.Capabilities;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads;

namespace SollaRix.Server.PatTester.Controller;

/// <summary>
/// The live state of one controller: its connection state (set by the controller's connection
/// steps) and what the tester's sync stream reports (system figures, temperature, instance id and
/// its channels). Every change is published through ConnectionStateChanges.
/// </summary>
public class ControllerState : IDeviceState
{
    /// <summary>
    /// Copied into every channel this state creates, so each ChannelConnection names its
    /// controller.
    /// </summary>
    private readonly Guid _deviceId;
    private readonly ConcurrentDictionary<Guid, ChannelConnection> _channels = new();
    private readonly Subject<IDeviceState> _changes = new();

    public ControllerState(Guid deviceId, string name, ControllerType type)
    {
        _deviceId = deviceId;
        Name = name;
        Type = type;
    }

    public decimal DeviceTemperature { get; private set; }

    public decimal CpuTemperature { get; private set; }

    public decimal CpuUsage { get; private set; }

    public decimal RamUsage { get; private set; }

    public decimal HddUsage { get; private set; }

    public bool IsConnected => ConnectionState == ControllerConnectionState.Processing;

    public ControllerType Type { get; }

    public ControllerConnectionState ConnectionState { get; private set; }

    /// <summary>
    /// Returns a new list on each read, so callers can enumerate it while events add or remove
    /// channels.
    /// </summary>
    public IReadOnlyCollection<IChannelConnection> Connections => _channels.Values.ToList();

    public IObservable<IDeviceState> ConnectionStateChanges => _changes;

    public Guid InstanceId { get; private set; }

    public string Name { get; private set; }

    /// <summary>
    /// Returns null for an id that is not in the current channel list.
    /// </summary>
    public ChannelConnection? GetChannel(Guid channelId) => _channels.TryGetValue(channelId, out var channel) ? channel : null;

    public void ChangeConnectionState(ControllerConnectionState state)
    {
        ConnectionState = state;
        _changes.OnNext(this);
    }

    public void ChangeName(string name) => Name = name;

    /// <summary>
    /// A channel list replaces the channels: listed ones are added or brought up to date, with the
    /// capabilities of what the controller does on a channel (reset it, start a script on it); the
    /// others are dropped.
    /// </summary>
    public Task ProcessDeviceEventAsync(IDeviceEvent deviceEvent)
    {
        switch (deviceEvent)
        {
            case SystemStatisticsMessage statistics:
                CpuUsage = statistics.CpuUtilisation;
                RamUsage = statistics.RamUtilisation;
                HddUsage = statistics.HddUtilisation;
                CpuTemperature = statistics.CpuTemperature;
                break;
            case HeaderPayloadMessage<TemperatureUpdated> temperature:
                // Invariant culture reads "23.5" as 23.5 whatever the server's locale; text that
                // fails to parse leaves the last temperature in place.
                if (decimal.TryParse(temperature.Payload.Temperature, NumberStyles.Any, CultureInfo.InvariantCulture, out var value))
                    DeviceTemperature = value;
                break;
            case DeviceInfoChanged info:
                InstanceId = info.InstanceId;
                break;
            case ChannelInfoMessage channelInfo:
                foreach (var status in channelInfo.Channels)
                {
                    var channel = _channels.GetOrAdd(status.ConnectionId, id => new ChannelConnection(_deviceId, id));
                    // Text that matches no enum member falls back to NoHardware; the channel type
                    // below falls back the same way.
                    channel.State = Enum.TryParse<UsbConnectionState>(status.State, out var state) ? state : UsbConnectionState.NoHardware;
                    channel.ChannelType = Enum.TryParse<ChannelType>(status.ChannelType, out var type) ? type : ChannelType.NoHardware;
                    channel.Capabilities = new List<ICapability> { new ResetCapability(), new ExecuteScriptCapability() };
                }

                // The ids to drop are collected with ToList before any removal, so the dictionary
                // does not change while the query reads it; an empty channel list drops every
                // channel.
                foreach (var removed in _channels.Keys.Except(channelInfo.Channels.Select(item => item.ConnectionId)).ToList())
                    _channels.TryRemove(removed, out _);
                break;
            // An id that no channel list has added fails the when clause, so the event changes
            // nothing but is still published below.
            case ConnectionStateChanged changed when GetChannel(changed.ConnectionId) is { } channel:
                channel.State = changed.State;
                break;
            case FlashProgressMessage progress when GetChannel(progress.ChannelId) is { } channel:
                channel.FirmwareUpdateOperation = progress.ProgressType;
                channel.FirmwareUpdatePercentageDone = progress.PercentageDone;
                channel.FirmwareUpdateRetry = progress.RetryCounter;
                break;
        }

        // Runs for every event, including types the switch ignores.
        _changes.OnNext(this);
        return Task.CompletedTask;
    }

    public void Dispose() => _changes.Dispose();
}
