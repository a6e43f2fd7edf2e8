/*
 * Event recording a cell group's new description; Description is nullable, so null is a legal
 * value to carry.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup
{
    public class CellGroupDescriptionChanged : EventBase, ICellGroupId
    {
        public Guid CellGroupId { get; set; }
        public string? Description { get; set; }
    }
}
