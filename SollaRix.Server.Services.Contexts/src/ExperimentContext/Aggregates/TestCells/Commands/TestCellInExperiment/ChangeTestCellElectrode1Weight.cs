/*
 * Command that changes the first electrode weight of one experiment cell, located by experiment,
 * group and experiment-cell ids.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;

[BelongsToAggregate(typeof(TestCellAggregate), false)]
public class ChangeTestCellElectrode1Weight :
	CommandBase, IExperimentId, ICellGroupId, IElectrode1Weight, IExperimentCellId
{
	/// <summary>
	/// The weight is decimal, so a value such as 12.345 is kept exactly. It is 0 when omitted.
	/// </summary>
	public decimal Electrode1Weight { get; set; }
	public Guid ExperimentId { get; init; }
	public Guid CellGroupId { get; init; }
	public Guid ExperimentCellId { get; set; }
}
