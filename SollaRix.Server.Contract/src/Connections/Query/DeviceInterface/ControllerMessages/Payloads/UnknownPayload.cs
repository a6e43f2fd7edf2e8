/*
 * Payload keeping the raw content of a message of unrecognised kind.
 */
namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads
{
    public class UnknownPayload : IPayload
    {
        public string Content { get; set; }
    }
}
