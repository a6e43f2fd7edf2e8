/*
 * Event data carrying only the new name of the test cell's own cell group.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellCellGroupRenamed : EventBase
{
    public string CellGroupName { get; set; }
}
