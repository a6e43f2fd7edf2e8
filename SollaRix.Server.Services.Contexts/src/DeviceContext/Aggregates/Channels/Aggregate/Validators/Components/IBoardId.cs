/*
 * A command implements this contract to use the BoardId validator's rules; it combines ICommand
 * and ICommunicationObject with a settable BoardId string.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components
{
    public interface IBoardId : ICommand, ICommunicationObject
    {
        /// <summary>
        /// 
        /// 【初出】
        /// 
        /// </summary>
        public string BoardId { get; set; }
    }
}
