/*
 * Event recording that a test cell was removed from a cell group's available cells. It has flags
 * for whether the cell is reusable and whether it was already removed.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup
{
    public class ExperimentAvailableTestCellRemoved : EventBase, ICellGroupId
    {
        public Guid TestCellId { get; set; }
        public Guid CellGroupId { get; set; }
        public bool IsReusable { get; set; }
        public bool IsTestCellAlreadyAsAvailableRemoved { get; set; }
    }

}
