/*
 * Event recording a composer added to a cell group. It carries the composer's script, graph column
 * and graph column template ids, its list position, name, description and script type, and the
 * complete and progress-possible flags it starts with.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer
{
    public class ExperimentComposerAdded : EventBase, ICellGroupId, IComposerId
    {
        public Guid ComposerId { get; set; }
        public Guid CellGroupId { get; set; }
        public Guid ScriptId { get; set; }
        public Guid GraphColumnId { get; set; }
        public Guid GraphColumnTemplateId { get; set; }
        public int PositionInList { get; set; }
        public string ComposerName { get; set; }
        public string ComposerDescription { get; set; }
        public bool IsComposerComplete { get; set; }
        public ScriptTypeEnum ScriptType { get; set; }
        public bool IsProgressPossible { get; set; }
    }
}
