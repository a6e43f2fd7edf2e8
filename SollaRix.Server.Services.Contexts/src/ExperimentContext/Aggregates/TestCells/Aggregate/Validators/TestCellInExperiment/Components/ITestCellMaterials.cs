/*
 * Marks a command as carrying seven read-write ICellsMaterial slots, one per cell part. The parts
 * are both electrodes, the electrolyte, the insulation sleeve, the lower and upper plungers and
 * the sealing ring. These use the same type as the single-material component.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

public interface ITestCellMaterials : ICommand
{
    ICellsMaterial Electrode1Material { get; set; }
    ICellsMaterial Electrode2Material { get; set; }
    ICellsMaterial ElectrolyteMaterial { get; set; }
    ICellsMaterial InsulationSleeveMaterial { get; set; }
    ICellsMaterial LowerPlungerMaterial { get; set; }
    ICellsMaterial SealingRingMaterial { get; set; }
    ICellsMaterial UpperPlungerMaterial { get; set; }

}
