/*
 * Event recording that an experiment cell was deleted from a cell group; it carries both ids.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssembly
{
    public class CellDeleted : EventBase, ICellGroupId
    {
        public Guid CellGroupId { get; set; }
        public Guid ExperimentCellId { get; set; }
    }
}
