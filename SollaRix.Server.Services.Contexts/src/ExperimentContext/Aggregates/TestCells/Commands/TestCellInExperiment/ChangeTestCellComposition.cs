/*
 * Command that replaces a test cell's composition with an electrolyte volume and seven materials.
 * Unlike AddTestCellToCellGroup, it carries no electrode weights and no experiment or group ids.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;

[BelongsToAggregate(typeof(TestCellAggregate), false)]
public class ChangeTestCellComposition : CommandBase, IElectrolyteVolume, ITestCellMaterials
{
	/// <summary>
	/// The volume is decimal and is 0 if it is not assigned.
	/// </summary>
	public decimal ElectrolyteVolume { get; set; }

    /// <summary>
    /// These seven slots satisfy ITestCellMaterials. Any slot that is not assigned is null.
    /// </summary>
    public ICellsMaterial Electrode1Material { get; set; }
    public ICellsMaterial Electrode2Material { get; set; }
    public ICellsMaterial ElectrolyteMaterial { get; set; }
	public ICellsMaterial InsulationSleeveMaterial { get; set; }
	public ICellsMaterial LowerPlungerMaterial { get; set; }
	public ICellsMaterial SealingRingMaterial { get; set; }
	public ICellsMaterial UpperPlungerMaterial { get; set; }
}
