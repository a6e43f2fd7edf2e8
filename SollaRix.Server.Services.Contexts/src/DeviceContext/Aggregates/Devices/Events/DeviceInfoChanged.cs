/*
 * Event carrying a device's reported system details: OS version, controller target and current
 * versions, IP address, host name, and whether an update is required.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events
{
    public class DeviceInfoChanged : EventBase
    {
        public string? OsVersion { get; set; }
        public Version? ControllerTargetVersion { get; set; }
        public Version? ControllerCurrentVersion { get; set; }
        public string? IpAddress { get; set; }
        public string? Hostname { get; set; }
        public bool UpdateRequired { get; set; }
    }
}
