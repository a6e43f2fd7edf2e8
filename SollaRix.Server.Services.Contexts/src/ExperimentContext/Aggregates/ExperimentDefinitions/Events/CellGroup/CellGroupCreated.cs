/*
 * Event recording that a cell group was created; the group id is its only payload.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup
{
    public class CellGroupCreated : EventBase, ICellGroupId
    {
        public Guid CellGroupId { get; set; }
    }
}
