/*
 * Event data for a new first-electrode material together with a hash string. ITestCellMaterial and
 * ITestCellHash let shared code read both fields.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellElectrode1Changed : EventBase, ITestCellMaterial , ITestCellHash
{
    public ICellsMaterial Material { get; set; }
    public string Hash             { get; set; }
}
