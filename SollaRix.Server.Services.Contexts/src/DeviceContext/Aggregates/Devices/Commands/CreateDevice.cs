/*
 * Command creating a device with a name, target controller version and tester type; it is the only
 * command here passing true to BelongsToAggregate.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using System;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands
{
    [BelongsToAggregate(typeof(DeviceAggregate), true)]
    public class CreateDevice : CommandBase
    {
        public string DeviceName { get; set; }
        public Version ControllerTargetVersion { get; set; }
        /// <summary>
        /// Not nullable, unlike ChangeTesterType.Type, so an unset value becomes the enum's
        /// default.
        /// </summary>
        public TesterType Type { get; set; }
    }
}
