/*
 * Event data carrying only the new name of the test cell's experiment.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellExperimentRenamed : EventBase
{
    public string ExperimentName { get; set; }
}
