/*
 * Command for an existing ChannelAggregate that carries a DeviceName and a DeviceId. Only DeviceId
 * is covered by a Validators.Components interface; DeviceName matches none.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands
{
    [BelongsToAggregate(type: typeof(ChannelAggregate), isCreationCommand: false)]
    public class RenameDevice : CommandBase,
        IDeviceId
    {
        public string DeviceName { get; set; }
        public Guid DeviceId { get;  set; }
    }
}
