/*
 * Payload holding a script's execution state and error state as strings, with time and message
 * count.
 */
namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads
{
    public class ScriptExecutionStateChangedPayload : IPayload
    {
        public string Time { get; set; }
        public string MsgCount { get; set; }
        public string ExecutionState { get; set; }
        public string ErrorState { get; set; }
    }
}
