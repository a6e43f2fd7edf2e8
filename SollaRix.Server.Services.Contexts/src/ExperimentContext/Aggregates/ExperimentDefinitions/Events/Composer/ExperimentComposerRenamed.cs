/*
 * Event recording a composer's new name, exposing the name, composer id and group id through
 * IComposerName, IComposerId and ICellGroupId.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer
{
    public class ExperimentComposerRenamed : EventBase, ICellGroupId, IComposerId, IComposerName
    {
        public Guid ComposerId { get; set; }
        public string ComposerName { get;set; }
        public Guid CellGroupId { get; set; }
    }
}
