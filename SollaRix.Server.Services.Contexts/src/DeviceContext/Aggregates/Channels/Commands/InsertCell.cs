/*
 * Command for an existing ChannelAggregate that carries only a CellTag, exposed through ICellTag.
 * RemoveCell has the same shape, so only the type tells the two apart.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands
{
    [BelongsToAggregate(type: typeof(ChannelAggregate), isCreationCommand: false)]
    public class InsertCell : CommandBase,
        ICellTag
    {
        public string CellTag { get; set; }
    }
}
