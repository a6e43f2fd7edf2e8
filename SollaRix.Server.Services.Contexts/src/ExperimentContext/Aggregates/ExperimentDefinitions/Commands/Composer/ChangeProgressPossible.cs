/*
 * Addresses one composer in one cell group and carries a single progress flag to
 * ExperimentDefinitionAggregate. It has the same shape as ChangeComposerComplete except for the
 * name of the flag.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;

[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), exposeAsEndpoint: false)]
public class ChangeProgressPossible : CommandBase,
                                            IComposerId,
                                            ICellGroupId
{
    /// <summary>
    /// Left unset, it is false, so the command then carries "not possible" rather than leaving the
    /// value unchanged.
    /// </summary>
    public bool IsProgressPossible { get; set; }

    public Guid CellGroupId { get; set; }

    public Guid ComposerId { get; set; }
}
