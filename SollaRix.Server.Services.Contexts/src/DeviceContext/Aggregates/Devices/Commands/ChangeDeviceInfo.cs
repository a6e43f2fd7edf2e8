/*
 * Command carrying details a device reports about itself: operating system version, network
 * address, host name and the controller's current version.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using System;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands
{
    [BelongsToAggregate(typeof(DeviceAggregate), false)]
    public class ChangeDeviceInfo : CommandBase
    {
        public string OsVersion { get; set; }
        public string IpAddress { get; set; }
        public string Hostname { get; set; }
        /// <summary>
        /// Being a System.Version, it compares by numeric components rather than as text.
        /// </summary>
        public Version ControllerCurrentVersion { get; set; }
    }
}
