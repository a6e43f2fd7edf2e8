/*
 * Command that changes the second electrode weight of one experiment cell, located by experiment,
 * group and experiment-cell ids.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;

[BelongsToAggregate(typeof(TestCellAggregate), false)]
public class ChangeTestCellElectrode2Weight :
	CommandBase, IExperimentId, ICellGroupId, IElectrode2Weight, IExperimentCellId
{
	/// <summary>
	/// The weight is decimal, so a value such as 12.345 is kept exactly. It is 0 when omitted.
	/// </summary>
	public decimal Electrode2Weight { get; set; }
	public Guid ExperimentId { get; init; }
	public Guid CellGroupId { get; init; }
	public Guid ExperimentCellId { get; set; }
}
