/*
 * Command for an existing ChannelAggregate with no properties of its own; only the members of
 * CommandBase travel with it.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands
{
    [BelongsToAggregate(type: typeof(ChannelAggregate), isCreationCommand: false)]
    public class RequestResetChannel : CommandBase
    {
    }
}
