/*
 * Exposes a nullable ChannelType so that ChannelType<T> can reject commands that leave it unset.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components
{
    public interface IChannelType : ICommand, ICommunicationObject
    {
        public ChannelType? ChannelType { get; set; }
    }
}
