/*
 * Event recording that a number of cells was removed from a cell group; only the count travels
 * with it.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup
{
    public class CellGroupNumberOfCellsRemoved : EventBase, ICellGroupId
    {
        public Guid CellGroupId { get; set; }
        public int NumberOfCells { get; set; }
    }
}
