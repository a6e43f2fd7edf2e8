/*
 * Event recording a cell group's new electrolyte volume; unlike the material events, it implements
 * ICellGroupId rather than ICellsComposition.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsComposition
{
    public class CellsCompositionElectrolyteVolumeChanged : EventBase, ICellGroupId
    {
        public Guid CellGroupId { get; set; }
        public decimal ElectrolyteVolume {  get; set; }
    }
}
