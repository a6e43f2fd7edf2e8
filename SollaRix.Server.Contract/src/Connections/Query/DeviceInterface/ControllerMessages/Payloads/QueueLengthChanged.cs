/*
 * Payload with two long byte counts for queue overflow, one for errors and one for warnings.
 */
namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads
{
    public class QueueLengthChanged : IPayload
    {
        public long QueueOverflowErrorByteCount { get; set; }
        public long QueueOverflowWarningByteCount { get; set; }
    }
}
