/*
 * Device command with no members, recognised purely by its type.
 */
namespace SollaRix.Server.Contract.Connections.Command.DeviceInterface
{
    public class StatusCommand : IDeviceCommand
    {
    }
}
