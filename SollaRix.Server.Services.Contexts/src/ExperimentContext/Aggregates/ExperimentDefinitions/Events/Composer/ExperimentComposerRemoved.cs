/*
 * Event recording that a composer was removed from a cell group; it carries only the two ids.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer
{
    public class ExperimentComposerRemoved : EventBase, ICellGroupId, IComposerId
    {
        public Guid ComposerId { get; set; }
        public Guid CellGroupId { get; set; }
    }
}
