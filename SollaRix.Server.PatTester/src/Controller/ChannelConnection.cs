using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.Capabilities;

namespace SollaRix.Server.PatTester.Controller;

/// <summary>
/// One channel of a controller as the tester last listed it and its stream reported it; the
/// controller state keeps it up to date.
/// </summary>
public class ChannelConnection : IChannelConnection
{
    public ChannelConnection(Guid deviceId, Guid channelId)
    {
        DeviceId = deviceId;
        ChannelId = channelId;
    }

    public Guid DeviceId { get; }

    public Guid ChannelId { get; }

    public bool IsConnected => State == UsbConnectionState.Processing;

    public UsbConnectionState State { get; set; }

    public IReadOnlyCollection<ICapability> Capabilities { get; set; } = new List<ICapability>();

    public bool UpdateRunning => State == UsbConnectionState.InstallFirmware;

    public UpdateOperationType FirmwareUpdateOperation { get; set; }

    public double FirmwareUpdatePercentageDone { get; set; }

    public int FirmwareUpdateRetry { get; set; }

    public bool InitialisationComplete => State == UsbConnectionState.Processing;

    /// <summary>
    /// Set once the server's channel aggregate has been synchronized with this channel
    /// (IDeviceConnection.ChannelSyncedAsync); only then is the channel's stream read.
    /// </summary>
    public bool IsSyncedWithAggregate { get; set; }

    public ChannelType ChannelType { get; set; }
}
