/*
 * Event recording the start of a device update or upgrade, with target version and password.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events
{
    public class DeviceUpdateUpgradeStarted : EventBase
    {
        public Version TargetVersion { get; set; }
        public string Password { get; set; }
    }
}
