/*
 * Event that records the composition a test cell receives: seven materials, two electrode weights,
 * the electrolyte volume and a hash string. Apart from the hash, its fields match the composition
 * in AddTestCellToCellGroup.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellMaterialsAdded : EventBase, IElectrode1Weight, IElectrode2Weight, IElectrolyteVolume, ITestCellMaterials, ITestCellHash
{
    public ICellsMaterial Electrode1Material { get; set; }
    public ICellsMaterial Electrode2Material { get; set; }
    public ICellsMaterial ElectrolyteMaterial { get; set; }
    public ICellsMaterial InsulationSleeveMaterial { get; set; }
    public ICellsMaterial LowerPlungerMaterial { get; set; }
    public ICellsMaterial SealingRingMaterial { get; set; }
    public ICellsMaterial UpperPlungerMaterial { get; set; }
    /// <summary>
    /// All of these are settable, unlike the init-only ids on the commands. The decimals are 0 if
    /// not assigned.
    /// </summary>
    public decimal Electrode1Weight { get; set; }
    public decimal Electrode2Weight { get; set; }
    public decimal ElectrolyteVolume { get; set; }
    /// <summary>
    /// The hash is exposed through ITestCellHash, as on AddTestCellAsAvailable and the
    /// single-material events.
    /// </summary>
    public string Hash { get; set; }
}
