/*
 * Command describing one channel as a device reports it: path, capabilities, number, id, name,
 * type and serial number. It implements the name, type, id and communication interfaces from the
 * validator components namespace, and SynchronizeChannels carries a list of these.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators.Components;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands
{
    [BelongsToAggregate(typeof(DeviceAggregate), false)]
    public class SynchronizeChannel : CommandBase, IChannelName, ICommunicationObject, IChannelType, IChannelId
    {
        /// <summary>
        /// Defaults to "unknown", so an omitted path is not null unless null is assigned.
        /// </summary>
        public string Path { get; set; } = "unknown";
        /// <summary>
        /// Starts as an empty list, so callers can add capabilities without a null check.
        /// </summary>
        public IList<IChannelCapability> Capabilities { get; set; } = new List<IChannelCapability>();
        public int ChannelNumber { get; set; }
        public Guid ChannelId { get; set; }
        public string Name { get; set; }
        public ChannelType? ChannelType { get; set; }
        public string SerialNumber { get; set; }
    }
}
