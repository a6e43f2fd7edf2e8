/*
 * Event recording a test cell's removal from a cell group. Its flags tell whether the cell was
 * already deleted or disassembled and whether execution had started.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssembly
{
    public class ExperimentTestCellFromCellGroupRemoved : EventBase
    {
        public Guid TestCellId { get; set; }
        public Guid CellGroupId { get; set; }
        public Guid ExperimentCellId { get; set; }
        public bool IsTestCellAlreadyDeleted { get; set; }
        public bool IsTestCellAlreadyDisassembled { get; set; }
        public bool IsExperimentExecutionStarted { get; set; }
    }
}
