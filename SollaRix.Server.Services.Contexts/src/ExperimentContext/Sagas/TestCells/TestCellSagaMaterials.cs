/*
 * Response describing the materials of a test cell for one experiment. It holds seven
 * ICellsMaterial slots, for the electrodes, electrolyte, insulation sleeve, plungers and sealing
 * ring, plus the electrolyte volume as a decimal. The constructor copies every argument into a
 * settable property and hands the response id and version number to ResponseBase.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.TestCells;

public class TestCellSagaMaterials : ResponseBase
{
    /// <summary>
    /// The argument order puts experimentId between responseId and versionNumber, so positional
    /// callers must pass the experiment before the version.
    /// </summary>
    public TestCellSagaMaterials(Guid responseId, Guid experimentId, long versionNumber, ICellsMaterial electrode1Material, ICellsMaterial electrode2Material, ICellsMaterial electrolyteMaterial, ICellsMaterial insulationSleeveMaterial, ICellsMaterial lowerPlungerMaterial, ICellsMaterial sealingRingMaterial, ICellsMaterial upperPlungerMaterial, decimal electrolyteVolume) : base(responseId, versionNumber)
    {
        ExperimentId = experimentId;
        Electrode1Material = electrode1Material;
        Electrode2Material = electrode2Material;
        ElectrolyteMaterial = electrolyteMaterial;
        InsulationSleeveMaterial = insulationSleeveMaterial;
        LowerPlungerMaterial = lowerPlungerMaterial;
        SealingRingMaterial = sealingRingMaterial;
        UpperPlungerMaterial = upperPlungerMaterial;
        ElectrolyteVolume = electrolyteVolume;
    }

    public Guid ExperimentId { get; set; }

    public ICellsMaterial Electrode1Material { get; set; }

    public ICellsMaterial Electrode2Material { get; set; }

    public ICellsMaterial ElectrolyteMaterial { get; set; }

    public ICellsMaterial InsulationSleeveMaterial { get; set; }

    public ICellsMaterial LowerPlungerMaterial { get; set; }

    public ICellsMaterial SealingRingMaterial { get; set; }

    public ICellsMaterial UpperPlungerMaterial { get; set; }

    public decimal ElectrolyteVolume { get; set; }
}
