/*
 * Command renaming a device; the new name is a plain string with no length or null check at this
 * level.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands
{
    [BelongsToAggregate(typeof(DeviceAggregate), false)]
    public class RenameDevice : CommandBase
    {
        public string DeviceName { get; set; }
    }
}
