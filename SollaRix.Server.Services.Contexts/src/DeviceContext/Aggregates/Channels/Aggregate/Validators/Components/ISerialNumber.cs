/*
 * Exposes a settable SerialNumber string, letting SerialNumber<T> be included, as
 * SynchronizeChannelValidator does for SynchronizeChannel.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components
{
    public interface ISerialNumber : ICommand, ICommunicationObject
    {
        /// <summary>
        /// デバイスの固有番号
        /// </summary>
        public string SerialNumber { get; set; }
    }
}
