/*
 * Command asking the device aggregate to add one channel, filled from a driver AddChannel message
 * by SyncChannelToDeviceHandler. It implements the channel id, type and name interfaces from the
 * aggregate's validator components namespace.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands
{
    [BelongsToAggregate(typeof(DeviceAggregate), false)]
    public class AddDeviceChannel : CommandBase, IChannelId, IChannelType, IChannelName
    {
        public int ChannelNumber { get; set; }
        public Guid ChannelId { get; set; }
        
        public string? Name { get; set; }
        public ChannelType? ChannelType { get; set; }
        
        public string? SerialNumber { get; set; }
        
        public string Path { get; set; } = "unknown";
        
        /// <summary>
        /// Empty by default, so it stays non-null unless a caller assigns null.
        /// </summary>
        public IList<IChannelCapability> Capabilities { get; set; } = new List<IChannelCapability>();
    }
}
