/*
 * Event recording a cell added to a cell group's assembly, with its experiment cell id, both
 * electrode weights and an optional tag.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssembly
{
    public class CellAdded : EventBase, ICellGroupId
    {
        public Guid CellGroupId { get; set; }
        public Guid ExperimentCellId { get; set; }
        public decimal Electrode1Weight { get; set; }
        public decimal Electrode2Weight { get; set; }
        public string? CellTag { get; set; }
    }
}
