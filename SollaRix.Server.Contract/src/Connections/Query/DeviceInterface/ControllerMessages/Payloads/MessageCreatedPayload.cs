/*
 * Payload carrying a text message with its severity, time and message count, all as strings.
 */
namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads
{
    public class MessageCreatedPayload : IPayload
    {
        public string Time { get; set; }
        public string MsgCount { get; set; }
        public string Severity { get; set; }
        public string Message { get; set; }
    }
}
