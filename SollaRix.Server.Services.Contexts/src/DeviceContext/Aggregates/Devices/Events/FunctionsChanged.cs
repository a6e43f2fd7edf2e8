/*
 * Event carrying a device's function flags: whether it can heat, cool, log data and do battery
 * testing.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events
{
    public class FunctionsChanged : EventBase
    {
        public bool CanHeat { get; set; }
        public bool CanCool { get; set; }
        public bool CanLogData { get; set; }
        public bool CanDoBatteryTesting { get; set; }
    }
}
