/*
 * Event recording that a test cell became available to a cell group. Along with the ids it carries
 * the cell's tag, the experiment and group names, a hash, and whether the cell is reusable.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup
{
    public class ExperimentAvailableTestCellAdded : EventBase, ICellGroupId
    {
        public string CellTag { get; set; }
        public Guid TestCellId { get; set; }
        public Guid CellGroupId { get; set; }
        public string ExperimentName { get; set; }
        public string CellGroupName { get; set; }
        public string Hash { get; set; }
        public bool IsReusable { get; set; }
        
    }
}
