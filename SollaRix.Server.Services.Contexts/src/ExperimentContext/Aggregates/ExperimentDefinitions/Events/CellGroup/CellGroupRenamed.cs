/*
 * Event recording a cell group's new name, which may be null because Name is declared nullable.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup
{
    public class CellGroupRenamed : EventBase, ICellGroupId
    {
        public Guid CellGroupId { get; set; }
        public string? Name { get; set; }
    }
}
