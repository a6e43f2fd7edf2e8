/*
 * Device command with no data; its type alone identifies the request.
 */
namespace SollaRix.Server.Contract.Connections.Command.DeviceInterface
{
    public class RequestBoardInfoCommand : IDeviceCommand
    {
    }
}
