/*
 * Defines a command object carrying everything needed to create a test cell inside an experiment's
 * cell group: identifiers, tag, EEPROM content, electrode weights, electrolyte volume and seven
 * material choices. It derives from CommandBase and is attributed as belonging to
 * TestCellAggregate, and its interfaces come from validator component namespaces.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;
using IEepromContent = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components.IEepromContent;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;

/// <summary>
/// Creates the aggregate and places it in a group in one command, with tag, EEPROM content and the
/// full composition.
/// </summary>
[BelongsToAggregate(typeof(TestCellAggregate), true)]
public class CreateTestCellInExperimentInternal : 
	CommandBase, IExperimentId, ICellGroupId, ICellTag, IEepromContent, IElectrode1Weight, IElectrode2Weight, 
	IElectrolyteVolume, ITestCellMaterials
{
	public string CellTag { get; set; }
	/// <summary>
	/// Init-only, so the target experiment and group are fixed once the object is built, while the
	/// other values stay settable.
	/// </summary>
	public Guid ExperimentId { get; init; }
	public Guid CellGroupId { get; init; }
	public decimal Electrode1Weight { get; set; }
	public decimal Electrode2Weight { get; set; }
	public decimal ElectrolyteVolume { get; set; }
	/// <summary>
	/// Init only, unlike the other settable fields here.
	/// </summary>
	public string EepromContent { get; set; }

    /// <summary>
    /// One ICellsMaterial slot per cell component.
    /// </summary>
    public ICellsMaterial Electrode1Material { get; set; }
    public ICellsMaterial Electrode2Material { get; set; }
    public ICellsMaterial ElectrolyteMaterial { get; set; }
	public ICellsMaterial InsulationSleeveMaterial { get; set; }
	public ICellsMaterial LowerPlungerMaterial { get; set; }
	public ICellsMaterial SealingRingMaterial { get; set; }
	public ICellsMaterial UpperPlungerMaterial { get; set; }

	/// <summary>
	/// Nothing in this class sets or checks these names or ExperimentCellId.
	/// </summary>
	public string ExperimentName { get; set; }
	public string CellGroupName { get; set; }
	public Guid ExperimentCellId { get; set; }
}
