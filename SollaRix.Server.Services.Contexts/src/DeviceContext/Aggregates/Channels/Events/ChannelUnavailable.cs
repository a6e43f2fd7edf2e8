/*
 * Event that carries only a DeviceId; SetChannelUnavailableChannelCommand supplies no data of its
 * own.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events
{
    public class ChannelUnavailable : EventBase
    {
        public Guid DeviceId { get; set; }
    }
}
