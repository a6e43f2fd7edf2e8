/*
 * Event recording a new device with its name and tester type.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events
{
    public class DeviceCreated : EventBase
    {
        public string DeviceName { get; set; }
        public TesterType TesterType { get; set; }
    }
}
