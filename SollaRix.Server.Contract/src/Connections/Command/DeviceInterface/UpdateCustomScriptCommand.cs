/*
 * Device command whose byte array body can be set only at creation, though the array's contents
 * stay mutable.
 */
namespace SollaRix.Server.Contract.Connections.Command.DeviceInterface
{
    public class UpdateCustomScriptCommand : IDeviceCommand
    {
        public byte[] Body { get; init; }
    }
}
