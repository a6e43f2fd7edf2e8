/*
 * Event that records a new sealing-ring material through ITestCellMaterial, together with a hash
 * string.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellSealingRingChanged : EventBase, ITestCellMaterial, ITestCellHash
{
    public ICellsMaterial Material { get; set; }
    public string Hash { get; set; }
}
