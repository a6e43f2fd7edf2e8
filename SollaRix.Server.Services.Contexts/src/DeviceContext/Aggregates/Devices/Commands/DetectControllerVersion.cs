/*
 * Command carrying a target controller version exposed through IControllerVersion. CreateDevice
 * has a property of the same name and type but does not implement that interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators.Components;
using System;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands
{
    [BelongsToAggregate(typeof(DeviceAggregate), false)]
    public class DetectControllerVersion : CommandBase, IControllerVersion
    {
        public Version ControllerTargetVersion { get; set; }
    }
}
