/*
 * Event recording the electrolyte material, by id and name, chosen for a cell group, exposed
 * through ICellsComposition.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsComposition
{
    public class CellsCompositionElectrolyteChanged : EventBase, ICellsComposition
    {
        public Guid CellGroupId { get; set; }
        public Guid MaterialId { get; set; }
        public string Name { get; set; }
    }
}
