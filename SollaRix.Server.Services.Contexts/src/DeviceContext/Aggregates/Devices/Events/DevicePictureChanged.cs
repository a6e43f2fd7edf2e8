/*
 * Event carrying a device's new picture as a Base64-encoded string.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events
{
    public class DevicePictureChanged : EventBase
    {
        public string Base64Picture { get; set; }
    }
}
