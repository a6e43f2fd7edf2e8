/*
 * USB channel lifecycle states, implicitly numbered 0 to 7 from NoHardware to Error; reordering
 * changes the values.
 */
namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface
{
    public enum UsbConnectionState
    {
        // ReSharper disable once InconsistentNaming
        NoHardware,
        CheckFirmware,
        InstallFirmware,
        Connecting,
        Processing,
        Disconnecting,
        Disconnected,
        Error
    }
}
