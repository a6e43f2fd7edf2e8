/*
 * Event data for a new insulation sleeve material plus a hash string. Both fields are readable
 * through ITestCellMaterial and ITestCellHash.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellInsulationSleeveChanged : EventBase, ITestCellMaterial, ITestCellHash
{
    public ICellsMaterial Material { get; set; }
    public string Hash             { get; set; }
}
