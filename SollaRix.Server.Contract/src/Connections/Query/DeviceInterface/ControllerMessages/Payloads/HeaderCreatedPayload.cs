/*
 * Payload for a file header: time, message count, file name and an ordered, mutable list of
 * HeaderFieldType entries, each giving a field's name, unit and type as strings.
 */
using System.Collections.Generic;

using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads.Types;

namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads
{
    public class HeaderCreatedPayload : IPayload
    {
        public string Time { get; set; }
        public string MsgCount { get; set; }
        public string File { get; set; }
        public IList<HeaderFieldType> FieldListType { get; set; }
    }
}
