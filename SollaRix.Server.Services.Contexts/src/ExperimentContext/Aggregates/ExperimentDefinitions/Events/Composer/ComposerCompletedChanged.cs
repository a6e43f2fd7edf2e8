/*
 * Event recording whether one composer in a cell group is complete, identified by its composer and
 * group ids through their interfaces.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer
{
    public class ComposerCompletedChanged : EventBase, ICellGroupId, IComposerId
    {
        public Guid ComposerId { get; set; }
        public Guid CellGroupId { get; set; }
        public bool IsComposerComplete { get; set; }
    }
}
