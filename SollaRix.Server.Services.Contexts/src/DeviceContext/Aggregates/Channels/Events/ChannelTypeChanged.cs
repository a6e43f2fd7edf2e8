/*
 * Event that holds a DeviceId and the ChannelType in a property named Type, where the commands
 * name that property ChannelType.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events
{
    public class ChannelTypeChanged : EventBase
    {
        public ChannelType Type { get; set; }
        public Guid DeviceId { get; set; }
    }
}
