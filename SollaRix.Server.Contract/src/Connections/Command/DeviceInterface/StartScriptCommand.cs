/*
 * Device command carrying a script body as a settable byte array.
 */
namespace SollaRix.Server.Contract.Connections.Command.DeviceInterface
{
    public class StartScriptCommand : IDeviceCommand
    {
        public byte[] Body { get; set; }
    }
}
