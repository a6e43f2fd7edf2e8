/*
 * Command for the device aggregate that carries only a channel Guid, exposed through IChannelId so
 * the shared validator components can check it.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators.Components;
using System;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands
{
    /// <summary>
    /// Marks one channel as unavailable without removing it, unlike RemoveDeviceChannel.
    /// </summary>
    [BelongsToAggregate(typeof(DeviceAggregate), false)]
    public class SetChannelUnavailableDeviceCommand : CommandBase, IChannelId, ICommunicationObject
    {
        /// <summary>
        /// Guid is a value type, so an id left unset arrives as Guid.Empty rather than null.
        /// </summary>
        public Guid ChannelId { get; set; }
    }
}
