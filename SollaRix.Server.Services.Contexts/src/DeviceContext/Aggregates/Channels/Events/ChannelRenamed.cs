/*
 * Event that carries only the new ChannelName and, unlike most events here, no DeviceId.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events
{
    public class ChannelRenamed : EventBase
    {
        public string ChannelName { get; set; }
    }
}
