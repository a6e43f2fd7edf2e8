/*
 * Event carrying a cell group's whole composition at once: a CellsCompositionItem, holding a
 * material id and name, for each of seven parts, plus the electrolyte volume.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsComposition
{
    public class CellsCompositionChanged : EventBase, ICellGroupId
    {
        public Guid CellGroupId { get; set; }
        /// <summary>
        /// The items are reference types with no initializer, so any part left unset is null.
        /// </summary>
        public CellsCompositionItem Electrode1Material { get; set; }
        public CellsCompositionItem Electrode2Material { get; set; }
        public CellsCompositionItem ElectrolyteMaterial { get; set; }
        public CellsCompositionItem InsulationSleeveMaterial { get; set; }
        public CellsCompositionItem LowerPlungerMaterial { get; set; }
        public CellsCompositionItem SealingRingMaterial { get; set; }
        public CellsCompositionItem UpperPlungerMaterial { get; set; }
        public decimal ElectrolyteVolume { get; set; }
    }
}
