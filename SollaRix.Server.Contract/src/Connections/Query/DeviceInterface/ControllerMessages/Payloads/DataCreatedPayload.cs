/*
 * Payload carrying a data string for a named file, an int Save value, and string time and message
 * count.
 */
namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads
{
    public class DataCreatedPayload : IPayload
    {
        public string Time { get; set; }
        public string MsgCount { get; set; }
        public string File { get; set; }
        public int Save { get; set; }
        public string Data { get; set; }
    }
}
