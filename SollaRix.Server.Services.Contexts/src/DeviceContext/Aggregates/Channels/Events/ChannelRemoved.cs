/*
 * Event that carries only the DeviceId; RemoveChannel itself has no properties beyond CommandBase.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events
{
    public class ChannelRemoved : EventBase
    {
        public Guid DeviceId { get; set; }
    }
}
