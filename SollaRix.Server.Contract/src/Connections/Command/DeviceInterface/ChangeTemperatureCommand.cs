/*
 * Device command carrying one decimal temperature; no unit or range is enforced.
 */
namespace SollaRix.Server.Contract.Connections.Command.DeviceInterface
{
    public class ChangeTemperatureCommand : IDeviceCommand
    {
        public decimal Temperature { get; set; }
    }
}
