/*
 * Copies a device connection's temperatures, resource usage, start flag and connection state into
 * a DeviceConnectionState snapshot, turning the connection enum into its description text and
 * deriving two update flags.
 */
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceResponses;
using SollaRix.Server.Contract.Extensions;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Queries.DeviceResponses;

public static class DeviceInfoHelpers
{
    /// <summary>
    /// A missing connection gives a default state, so callers always receive a value.
    /// </summary>
    public static DeviceConnectionState ParseToDeviceState(IDeviceConnection? controller)
    {
        if (controller == null)
            return new DeviceConnectionState();

        // IsUpdating looks only at the controller's own connection state, while
        // IsFirmwareUpdateRunning is true when any entry in State.Connections is in
        // InstallFirmware; an empty Connections list gives false.
        return new DeviceConnectionState
        {
            ActualTemperature = controller.State.DeviceTemperature,
            CpuTemperature = controller.State.CpuTemperature,
            RamUsage = controller.State.RamUsage,
            CpuUsage = controller.State.CpuUsage,
            HddUsage = controller.State.HddUsage,
            IsConnected = controller.IsStarted,
            State = controller.State.ConnectionState.ToDescriptionString(),
            IsUpdating = controller.State.ConnectionState == ControllerConnectionState.Updating,
            IsFirmwareUpdateRunning = controller.State.Connections.Any(item =>
                item.State == UsbConnectionState.InstallFirmware)
        };
    }
}
