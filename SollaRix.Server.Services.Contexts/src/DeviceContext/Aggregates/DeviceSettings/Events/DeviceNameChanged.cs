/*
 * Event that records the new device name after a rename.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Events
{
    public class DeviceNameChanged : EventBase
    {
        public string DeviceName { get; set; } = default!;
    }
}
