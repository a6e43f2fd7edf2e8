/*
 * Command for an existing ChannelAggregate that carries only a CellTag through ICellTag. Its shape
 * matches InsertCell, so the command type itself is what distinguishes the two.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands
{
    [BelongsToAggregate(type: typeof(ChannelAggregate), isCreationCommand: false)]
    public class RemoveCell : CommandBase,
        ICellTag
    {
        public string CellTag { get; set; }
    }
}
