/*
 * Command starting a device update with a password and a target version, both held as plain
 * settable properties.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using System;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands
{
    [BelongsToAggregate(typeof(DeviceAggregate), false)]
    public class UpdateDevice : CommandBase
    {
        public string Password { get; set; }
        public Version TargetVersion { get; set; }
    }
}
