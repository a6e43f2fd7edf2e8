/*
 * Defines a command carrying a custom script body and hash for one cell group and composer of an
 * existing experiment execution.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;

[BelongsToAggregate(typeof(ExperimentExecutionAggregate), isCreateCommand: false)]
public class UpdateCustomScriptExperimentExecution : CommandBase, IUpdateCustomScriptExperimentExecution, ICellGroupId, IComposerId
{
    public Guid CellGroupId { get; set; }

    /// <summary>
    /// ComposerId, body and hash are init-only, so they are fixed once the object is built, while
    /// CellGroupId stays settable.
    /// </summary>
    public Guid ComposerId { get; init; }

    public ushort[] CustomScriptBody { get; init; }

    public string CustomScriptHash { get; init; }
}
