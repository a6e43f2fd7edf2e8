/*
 * Event raised when a cell group finishes processing its cells; it carries only the group id.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup
{
    public class CellGroupCellProcessingFinished : EventBase, ICellGroupId
    {
        public Guid CellGroupId { get; set; }
    }
}
