/*
 * Event recording that a cell group was deleted.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup
{
    public class CellGroupDeleted : EventBase, ICellGroupId
    {
        /// <summary>
        /// The list is created empty and is get-only, so producers add ids to it rather than assign
        /// a list.
        /// </summary>
        public IList<Guid> ScriptComposerToDeleteGuidList { get; } = new List<Guid>();
        public Guid CellGroupId { get; set; }

    }
}
