/*
 * Exposes a settable CellTag string so CellTag<T> can check its length.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components
{
    public interface ICellTag : ICommand, ICommunicationObject
    {
        public string CellTag { get; set; }
    }
}
