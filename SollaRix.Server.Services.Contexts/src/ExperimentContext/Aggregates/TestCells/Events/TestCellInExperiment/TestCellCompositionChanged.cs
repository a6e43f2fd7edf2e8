/*
 * Event data that sets the cell's whole make-up at once: the electrolyte volume plus seven
 * material slots. Because it implements IElectrolyteVolume and ITestCellMaterials, the same code
 * can read these values from this event or from TestCellInExperimentCreated, which implements both
 * interfaces as well.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;



public class TestCellCompositionChanged : EventBase, IElectrolyteVolume, ITestCellMaterials
{
    public decimal        ElectrolyteVolume        { get; set; }
    public ICellsMaterial Electrode1Material       { get; set; }
    public ICellsMaterial Electrode2Material       { get; set; }
    public ICellsMaterial ElectrolyteMaterial      { get; set; }
    public ICellsMaterial InsulationSleeveMaterial { get; set; }
    public ICellsMaterial LowerPlungerMaterial     { get; set; }
    public ICellsMaterial SealingRingMaterial      { get; set; }
    public ICellsMaterial UpperPlungerMaterial     { get; set; }
}
