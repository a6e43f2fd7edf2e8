/*
 * Event recording a composer's new position in its cell group's execution order, given as
 * PositionInList, which reads 0 when unset.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer
{
    public class ExecutionOrderChanged : EventBase, ICellGroupId, IComposerId
    {
        public Guid ComposerId { get; set; }
        public Guid CellGroupId { get; set; }
        public int PositionInList { get; set; }
    }
}
