/*
 * Payload holding just a time string and a message count string.
 */
namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads
{
    public class InitCompletePayload : IPayload
    {
        public string Time { get; set; }
        public string MsgCount { get; set; }
    }
}
