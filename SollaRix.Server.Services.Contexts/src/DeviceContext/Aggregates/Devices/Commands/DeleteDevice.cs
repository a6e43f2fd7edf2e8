/*
 * Command deleting a device; it carries no fields beyond what CommandBase supplies.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands
{
    [BelongsToAggregate(typeof(DeviceAggregate), false)]
    public class DeleteDevice : CommandBase
    {
    }
}
