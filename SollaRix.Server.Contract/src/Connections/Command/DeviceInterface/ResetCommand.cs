/*
 * Data-free device command identified only by its type.
 */
namespace SollaRix.Server.Contract.Connections.Command.DeviceInterface
{
    public class ResetCommand : IDeviceCommand
    {
    }
}
