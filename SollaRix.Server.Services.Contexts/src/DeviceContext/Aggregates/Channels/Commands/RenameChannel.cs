/*
 * Command for an existing ChannelAggregate that carries the new ChannelName. It exposes the name
 * through IChannelName, the same interface CreateChannel implements for its name.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands
{
    [BelongsToAggregate(type: typeof(ChannelAggregate), isCreationCommand: false)]
    public class RenameChannel : CommandBase,
        IChannelName
    {
        public string ChannelName { get; set; }
    }
}
