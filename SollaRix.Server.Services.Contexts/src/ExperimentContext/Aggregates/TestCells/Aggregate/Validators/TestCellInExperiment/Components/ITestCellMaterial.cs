/*
 * Marks a command as carrying one read-write ICellsMaterial value, beside the seven-slot
 * ITestCellMaterials component in this namespace.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

public interface ITestCellMaterial : ICommand
{
    ICellsMaterial Material { get; set; }

}
