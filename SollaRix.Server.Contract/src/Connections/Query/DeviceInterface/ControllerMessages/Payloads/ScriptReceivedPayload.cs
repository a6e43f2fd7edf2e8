/*
 * Payload carrying only time and message count, both strings.
 */
namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads
{
    public class ScriptReceivedPayload : IPayload
    {
        public string Time { get; set; }
        public string MsgCount { get; set; }
    }
}
