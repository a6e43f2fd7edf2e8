/*
 * Command for an existing ChannelAggregate that carries only a DeviceId, exposed through
 * IDeviceId. Its property has a public setter, unlike the init-only Sync commands.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands
{
    [BelongsToAggregate(type: typeof(ChannelAggregate), isCreationCommand: false)]
    public class SynchonizeChannelComplete : CommandBase,
        IDeviceId
    {
        public Guid DeviceId { get; set; }
    }
}
