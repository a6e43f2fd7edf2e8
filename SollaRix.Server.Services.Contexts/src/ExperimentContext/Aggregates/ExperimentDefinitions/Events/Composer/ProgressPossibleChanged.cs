/*
 * Event recording, as a single flag, whether progress is possible for one composer of a cell
 * group.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer
{
    public class ProgressPossibleChanged : EventBase, ICellGroupId, IComposerId
    {
        public Guid ComposerId { get; set; }
        public Guid CellGroupId { get; set; }
        public bool IsProgressPossible { get; set; }
    }
}
