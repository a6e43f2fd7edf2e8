/*
 * Command that closes the creation of a cell group, identified by experiment and group ids.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;

[BelongsToAggregate(typeof(TestCellAggregate), false)]
public class FinishCreateCellGroup : CommandBase, ICellGroupId, IExperimentId
{
	/// <summary>
	/// Both ids are init-only and remain Guid.Empty if the initializer does not set them.
	/// </summary>
	public Guid ExperimentId { get; init; }
	public Guid CellGroupId { get; init; }
}
