/*
 * Exposes a settable ChannelName, letting ChannelName<T> be included, as the CreateChannel and
 * RenameChannel validators do.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components
{
    public interface IChannelName : ICommand, ICommunicationObject
    {
        /// <summary>
        /// 【初出】
        /// </summary>
        public string ChannelName { get; set; }
    }
}
