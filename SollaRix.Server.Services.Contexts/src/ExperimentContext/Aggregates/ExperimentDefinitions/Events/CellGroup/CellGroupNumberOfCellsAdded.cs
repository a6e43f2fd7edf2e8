/*
 * Event recording that a number of cells was added to a cell group; it carries the count, not the
 * cells.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup
{
    public class CellGroupNumberOfCellsAdded : EventBase, ICellGroupId
    {
        public Guid CellGroupId { get; set; }
        public int NumberOfCells { get; set; }
    }
}
