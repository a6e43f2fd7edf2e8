/*
 * Creation command for a ChannelAggregate. Its attribute sets isCreationCommand to true, unlike
 * every other channel command here, and it carries the device, name, capability, type, serial
 * number and path data for the new channel.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands
{
    [BelongsToAggregate(type: typeof(ChannelAggregate), isCreationCommand: true)]
    public class CreateChannel : CommandBase,
        IDeviceId,
        IChannelName
    {
        public int ChannelNumber { get; set; }
        public string DeviceName { get; set; }
        public string ChannelName { get; set; }
        /// <summary>
        /// Starts as an empty list, so it is non-null unless a caller assigns null.
        /// </summary>
        public IList<IChannelCapability> ChannelCapabilities { get; set; } = new List<IChannelCapability>();
        public Guid DeviceId { get; set; }
        public ChannelType ChannelType { get; set; }
        public string SerialNumber { get; set; }
        public string Path { get; set; }
    }
}
