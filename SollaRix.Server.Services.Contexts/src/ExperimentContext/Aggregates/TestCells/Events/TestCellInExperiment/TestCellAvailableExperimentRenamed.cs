/*
 * Event data carrying only the new name of the experiment in which the cell is listed as
 * available.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellAvailableExperimentRenamed : EventBase
{
    public string ExperimentName { get; set; }
}
