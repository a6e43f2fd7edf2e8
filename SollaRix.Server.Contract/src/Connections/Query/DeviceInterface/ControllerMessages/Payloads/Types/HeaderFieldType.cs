/*
 * Describes one field of a file header by name, unit and field type, all strings.
 */
namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads.Types
{
    public class HeaderFieldType
    {
        public string Name { get; set; }
        public string Unit { get; set; }
        public string FieldType { get; set; }
    }
}
