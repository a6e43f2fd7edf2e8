/*
 * Payload reporting cell insertion as an int, with time and message count as strings.
 */
namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads
{
    public class CellInsertionStateChangedPayload : IPayload
    {
        public string Time { get; set; }
        public string MsgCount { get; set; }
        public int CellIsInserted { get; set; }
    }
}
