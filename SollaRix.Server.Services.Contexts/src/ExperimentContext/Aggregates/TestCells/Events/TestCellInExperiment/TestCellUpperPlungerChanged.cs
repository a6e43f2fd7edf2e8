/*
 * Event that records a new upper-plunger material through ITestCellMaterial, together with a hash
 * string.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellUpperPlungerChanged : EventBase, ITestCellMaterial, ITestCellHash
{
    public ICellsMaterial Material { get; set; }
    public string Hash { get; set; }
}
