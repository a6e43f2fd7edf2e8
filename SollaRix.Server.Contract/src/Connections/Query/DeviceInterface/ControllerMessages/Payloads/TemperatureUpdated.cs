/*
 * Payload with a temperature reading as a string, plus time and message count strings.
 */
namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads
{
    public class TemperatureUpdated : IPayload
    {
        public string Time { get; set; }
        public string MsgCount { get; set; }
        public string Temperature { get; set; }
    }
}
