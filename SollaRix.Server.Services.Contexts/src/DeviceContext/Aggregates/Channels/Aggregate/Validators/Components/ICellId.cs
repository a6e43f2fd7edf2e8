/*
 * Exposes a settable CellId Guid on a command, which is the constraint that lets CellId<T>
 * validate it.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components
{
    public interface ICellId : ICommand, ICommunicationObject
    {
        /// <summary>
        /// セルID
        /// 
        /// 【初出】
        /// 
        /// </summary>
        public Guid CellId { get; set; }
    }
}
