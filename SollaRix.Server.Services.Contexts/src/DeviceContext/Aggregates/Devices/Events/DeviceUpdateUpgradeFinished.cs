/*
 * Event recording that a device update or upgrade ended, and whether it succeeded.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events
{
    public class DeviceUpdateUpgradeFinished : EventBase
    {
        public bool Successful { get; set; }
    }
}
