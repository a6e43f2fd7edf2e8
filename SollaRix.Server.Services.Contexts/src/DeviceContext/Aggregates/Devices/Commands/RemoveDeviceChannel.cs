/*
 * Command removing one channel from a device, identified by Guid, and implementing IChannelId and
 * ICommunicationObject. An unset ChannelId keeps the default Guid.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators.Components;
using System;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands
{
    [BelongsToAggregate(typeof(DeviceAggregate), false)]
    public class RemoveDeviceChannel : CommandBase, IChannelId, ICommunicationObject
    {
        public Guid ChannelId { get; set; }
    }
}
