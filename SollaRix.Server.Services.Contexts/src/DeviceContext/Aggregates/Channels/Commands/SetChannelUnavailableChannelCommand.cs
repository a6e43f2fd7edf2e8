/*
 * Command for an existing ChannelAggregate with no data of its own. Beyond CommandBase, the
 * command type is the whole message.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands
{
    [BelongsToAggregate(type: typeof(ChannelAggregate), isCreationCommand: false)]
    public class SetChannelUnavailableChannelCommand : CommandBase
    {
    }
}
