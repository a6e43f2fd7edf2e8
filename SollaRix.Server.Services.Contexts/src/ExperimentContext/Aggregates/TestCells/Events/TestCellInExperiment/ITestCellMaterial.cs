/*
 * Single read-write ICellsMaterial slot for test-cell-in-experiment events; extends no base
 * interface.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public interface ITestCellMaterial
{
    ICellsMaterial Material { get; set; }

}
