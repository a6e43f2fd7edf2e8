/*
 * Event recording a new weight for one electrode of an assembled cell. Electrode says which
 * electrode, and the event also names the test cell and whether it is reusable.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssembly
{
    public class CellElectrodeWeightChanged : EventBase, ICellGroupId
    {
        public Guid CellGroupId { get; set; }
        public Guid ExperimentCellId { get; set; }
        public Guid TestCellId { get; set; }
        public decimal Weight { get; set; }
        public bool IsReusableCell { get; set; }
        public ElectrodeTypeEnum Electrode { get; set; }
    }
}
