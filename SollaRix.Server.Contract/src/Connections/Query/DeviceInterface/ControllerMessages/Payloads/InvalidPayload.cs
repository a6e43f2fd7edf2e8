/*
 * Payload holding raw content that was not understood, an error string and an Exception.
 */
using System;

namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads
{
    public class InvalidPayload : IPayload
    {
        public string Content { get; set; }
        public string Error { get; set; }
        public Exception Exception { get; set; }
    }
}
