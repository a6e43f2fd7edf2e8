/*
 * Payload carrying a UsbConnectionState value and a long progress count.
 */
namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads
{
    public class StatusChangedPayload : IPayload
    {
        public UsbConnectionState Status { get; set; }
        public long Progress { get; set; }
    }
}
