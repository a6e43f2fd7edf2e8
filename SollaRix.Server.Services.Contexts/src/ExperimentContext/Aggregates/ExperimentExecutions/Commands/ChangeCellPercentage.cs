/*
 * Defines a command that sets a new decimal progress value for one cell of an existing experiment
 * execution.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;

[BelongsToAggregate(typeof(ExperimentExecutionAggregate), isCreateCommand: false)]
public class ChangeCellPercentage : CommandBase, IExperimentCellId
{
    /// <summary>
    /// No range is checked in this class; any decimal value can be carried.
    /// </summary>
    public decimal Percentage { get; set; }

    public Guid ExperimentCellId { get; set; }
}
