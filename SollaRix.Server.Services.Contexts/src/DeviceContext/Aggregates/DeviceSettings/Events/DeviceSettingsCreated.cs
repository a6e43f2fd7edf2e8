/*
 * Event that records newly created device settings with their name, connection setting and tester
 * type; both strings start as null until set.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Events
{
    public class DeviceSettingsCreated : EventBase
    {
        public string DeviceName { get; set; } = default!;
        public string ConnectionSetting { get; set; }= default!;
        public TesterType Type { get; set; } = default!;
    }
}
