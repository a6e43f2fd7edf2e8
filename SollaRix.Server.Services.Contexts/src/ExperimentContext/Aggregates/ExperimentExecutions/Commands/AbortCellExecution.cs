/*
 * Defines a command aimed at one cell of an existing experiment execution aggregate.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;

[BelongsToAggregate(typeof(ExperimentExecutionAggregate), isCreateCommand: false)]
public class AbortCellExecution : CommandBase, IExperimentCellId
{
    /// <summary>
    /// Implementing IExperimentCellId lets code typed against that interface read the target cell
    /// from this command.
    /// </summary>
    public Guid ExperimentCellId { get; set; }
}
