/*
 * Event carrying a snapshot of a cell group's completion flags for description, composition,
 * script, assembly and assignment. Each flag is a separate bool that stays false unless set.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup
{
    public class CellGroupStateChanged : EventBase, ICellGroupId
    {
        public Guid CellGroupId { get; set; }
        public bool IsDescriptionComplete { get; set; }
        public bool IsCompositionComplete { get; set; }
        public bool IsScriptComplete { get; set; }
        public bool IsAssemblyComplete { get; set; }
        public bool IsAssignmentComplete { get; set; }
    }
}
