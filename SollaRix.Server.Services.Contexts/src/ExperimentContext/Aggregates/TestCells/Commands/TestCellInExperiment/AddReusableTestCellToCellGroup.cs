/*
 * Command that adds a reusable test cell to a cell group within an experiment, identified by
 * experiment, group and experiment-cell ids plus the cell tag. It carries the experiment and group
 * names alongside the ids.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;

[BelongsToAggregate(typeof(TestCellAggregate), false)]
public class AddReusableTestCellToCellGroup : CommandBase, IExperimentId, ICellGroupId, IExperimentCellId, ICellTag
{
	/// <summary>
	/// ExperimentId and CellGroupId are init-only, so they are fixed once the object is built,
	/// whereas ExperimentCellId can still be set afterwards.
	/// </summary>
	public Guid ExperimentId { get; init; }
	public Guid CellGroupId { get; init; }
	public Guid ExperimentCellId { get; set; }
	/// <summary>
	/// No marker interface covers the two names. TestCellToCellGroupAdded carries the same six
	/// values.
	/// </summary>
	public string ExperimentName { get; set; }
	public string CellGroupName { get; set; }
    public string CellTag { get; set; }
}
