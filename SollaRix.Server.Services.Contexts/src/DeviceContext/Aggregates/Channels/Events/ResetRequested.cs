/*
 * Event that carries only a DeviceId; RequestResetChannel has no properties of its own.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events
{
    public class ResetRequested : EventBase
    {
        public Guid DeviceId { get; set; }
    }
}
