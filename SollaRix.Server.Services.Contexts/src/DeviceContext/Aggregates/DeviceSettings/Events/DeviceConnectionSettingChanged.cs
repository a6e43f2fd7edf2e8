/*
 * Event that records the device connection setting string after a change.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Events
{
    public class DeviceConnectionSettingChanged : EventBase
    {
        public string DeviceConnectionSetting { get; set; } = default!;
    }
}
