/*
 * Command that closes a change to the number of cells in a cell group of an experiment, with a
 * flag for copying the experiment finish.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;

[BelongsToAggregate(typeof(TestCellAggregate), false)]
public class FinishChangeNumberOfCells : CommandBase, ICellGroupId, IExperimentId
{
    public Guid CellGroupId { get; init; }
    public Guid ExperimentId { get; init; }
    /// <summary>
    /// All three properties are init-only. The flag is false unless it is set in the initializer.
    /// </summary>
    public bool CopyExperimentFinish { get; init; }
}
