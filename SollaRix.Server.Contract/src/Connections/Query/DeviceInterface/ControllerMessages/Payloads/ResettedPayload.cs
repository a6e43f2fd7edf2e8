/*
 * Reset payload giving time, message count and the board's unique id, all as strings.
 */
namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads
{
    public class ResettedPayload : IPayload
    {
        public string Time { get; set; }
        public string MsgCount { get; set; }
        public string BoardUniqueId { get; set; }
    }
}
