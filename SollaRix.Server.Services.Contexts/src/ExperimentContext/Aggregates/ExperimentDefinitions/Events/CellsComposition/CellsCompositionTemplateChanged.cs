/*
 * Event carrying a composition template: one material item per part plus the electrolyte volume.
 * It has no cell group id, so it is tied to no group, and it has a Seperator item but no
 * insulation sleeve item.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsComposition
{
    public class CellsCompositionTemplateChanged : EventBase
    {
        public CellsCompositionItem Electrode1 { get; set; }
        public CellsCompositionItem Electrode2 { get; set; }
        public CellsCompositionItem Electrolyte { get; set; }
        public decimal ElectrolyteVolume { get; set; }
        public CellsCompositionItem Seperator { get; set; }
        public CellsCompositionItem SealingRing { get; set; }
        public CellsCompositionItem LowerPlunger { get; set; }
        public CellsCompositionItem UpperPlunger { get; set; }
    }
}
