/*
 * Event recording that a device's tester type changed to the given value.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events
{
    public class TesterTypeChanged : EventBase
    {
        public TesterType TesterType { get; set; }
    }
}
