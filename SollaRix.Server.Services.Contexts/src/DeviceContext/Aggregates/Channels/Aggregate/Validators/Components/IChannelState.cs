/*
 * Exposes a nullable UsbConnectionState, so a command can omit it and ChannelState<T> can reject
 * that omission.
 */
using SollaRix.Server.Contract.Connections.Query.DeviceInterface;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components
{
    public interface IChannelState : ICommand, ICommunicationObject
    {
        public UsbConnectionState? ChannelState { get; set; }
    }
}
