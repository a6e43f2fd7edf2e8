/*
 * Device command that carries a single settable alias string.
 */
namespace SollaRix.Server.Contract.Connections.Command.DeviceInterface
{
    public class ChangeDeviceAliasCommand : IDeviceCommand
    {
        public string DeviceAlias { get; set; }
    }
}
