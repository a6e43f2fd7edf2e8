/*
 * Seven read-write ICellsMaterial slots for test-cell-in-experiment events. These match the
 * command component of the same name, except that this interface does not derive from ICommand.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public interface ITestCellMaterials
{
    ICellsMaterial Electrode1Material { get; set; }
    ICellsMaterial Electrode2Material { get; set; }
    ICellsMaterial ElectrolyteMaterial { get; set; }
    ICellsMaterial InsulationSleeveMaterial { get; set; }
    ICellsMaterial LowerPlungerMaterial { get; set; }
    ICellsMaterial SealingRingMaterial { get; set; }
    ICellsMaterial UpperPlungerMaterial { get; set; }

}
