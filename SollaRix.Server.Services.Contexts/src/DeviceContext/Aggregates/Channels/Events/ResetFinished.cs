/*
 * Event that carries only a DeviceId, although FinishResetChannel itself has no properties.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events
{
    public class ResetFinished : EventBase
    {
        public Guid DeviceId { get; set; }
    }
}
