/*
 * Command that adds a test cell to a cell group with its full composition. It carries the
 * experiment, group and experiment-cell ids, the tag, both names, two electrode weights, the
 * electrolyte volume and seven material slots. Each group of these values is exposed through its
 * own marker interface. The weights, volume and materials match the fields of
 * TestCellMaterialsAdded, which also has a Hash.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;

[BelongsToAggregate(typeof(TestCellAggregate), false)]
public class AddTestCellToCellGroup : CommandBase, IExperimentId, ICellGroupId, IExperimentCellId, ICellTag, IElectrode1Weight, IElectrode2Weight, IElectrolyteVolume, ITestCellMaterials
{
	/// <summary>
	/// ExperimentId and CellGroupId are init-only, while ExperimentCellId stays settable after
	/// construction.
	/// </summary>
	public Guid ExperimentId { get; init; }
	public Guid CellGroupId { get; init; }
	public Guid ExperimentCellId { get; set; }
    public string CellTag { get; set; }

	/// <summary>
	/// No marker interface covers these names.
	/// </summary>
	public string ExperimentName { get; set; }
	public string CellGroupName { get; set; }

	/// <summary>
	/// Weights and volume are decimal, so base-10 values are stored exactly. Each is 0 when
	/// omitted.
	/// </summary>
	public decimal Electrode1Weight { get; set; }
	public decimal Electrode2Weight { get; set; }
	public decimal ElectrolyteVolume { get; set; }

    /// <summary>
    /// The seven ICellsMaterial slots make up ITestCellMaterials. Any slot left unset is null.
    /// </summary>
    public ICellsMaterial Electrode1Material { get; set; }
    public ICellsMaterial Electrode2Material { get; set; }
    public ICellsMaterial ElectrolyteMaterial { get; set; }
	public ICellsMaterial InsulationSleeveMaterial { get; set; }
	public ICellsMaterial LowerPlungerMaterial { get; set; }
	public ICellsMaterial SealingRingMaterial { get; set; }
	public ICellsMaterial UpperPlungerMaterial { get; set; }
}
