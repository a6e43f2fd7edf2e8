/*
 * Event carrying the controller target version detected for a device, as a System.Version.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events
{
    public class ControllerVersionDetected : EventBase
    {
        public Version ControllerTargetVersion { get; set; }
    }
}
