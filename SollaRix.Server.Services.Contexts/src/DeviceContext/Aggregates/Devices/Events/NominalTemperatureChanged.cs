/*
 * Event carrying whether temperature control is on and the nominal temperature as a decimal.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events
{
    public class NominalTemperatureChanged : EventBase
    {
        public bool ControlTemperature { get; set; }
        public decimal NominalTemperature { get; set; }
    }
}
