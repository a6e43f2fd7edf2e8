/*
 * Exposes a settable DeviceId Guid, the constraint met by CreateChannel, RenameDevice,
 * SetChannelAvailable, SynchronizeChannel and SynchonizeChannelComplete.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components
{
    public interface IDeviceId : ICommand, ICommunicationObject
    {
        /// <summary>
        /// デバイスID
        /// 【初出】
        /// </summary>
        public Guid DeviceId { get; set; }
    }
}
