/*
 * Defines a command that moves one cell of an existing experiment execution to a new simple state.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;

[BelongsToAggregate(typeof(ExperimentExecutionAggregate), isCreateCommand: false)]
public class ChangeCellState : CommandBase, IExperimentCellId
{
    public Guid ExperimentCellId { get; set; }

    /// <summary>
    /// The target state, of the same type as the State property on the cell record.
    /// </summary>
    public ExperimentExecutionSimpleState State { get; set; }
}
