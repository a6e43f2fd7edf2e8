using SollaRix.Server.Contract.Connections.Query.DeviceInterface.Capabilities;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;

namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.DriverMessages;

/// <summary>
/// A channel as a controller driver reports it: its number on the device, its name, its path on
/// the controller, the serial number of its board and what it can do. The host resolves these
/// messages by their class name, so each name must be unique among the device interface messages.
/// </summary>
public abstract record ChannelDescriptionBase : DeviceChannelEventBase
{
    public int ChannelNumber { get; set; }

    public string? Name { get; set; }

    public string Path { get; set; } = "unknown";

    public string? SerialNumber { get; set; }

    public IList<ICapability> Capabilities { get; set; } = new List<ICapability>();
}

/// <summary>
/// A channel appeared on the device and has to be added to it.
/// </summary>
public record AddChannel : ChannelDescriptionBase;

/// <summary>
/// A channel the device already knows; its description is brought up to date.
/// </summary>
public record SyncChannel : ChannelDescriptionBase;

/// <summary>
/// A channel was removed from the device.
/// </summary>
public record RemoveChannel : DeviceChannelEventBase;

/// <summary>
/// A channel of the device can no longer be reached.
/// </summary>
public record ChannelUnavailable : DeviceChannelEventBase;
