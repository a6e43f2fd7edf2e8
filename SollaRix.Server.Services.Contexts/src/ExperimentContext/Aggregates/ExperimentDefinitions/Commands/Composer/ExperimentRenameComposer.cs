/*
 * Carries a new name for one composer in one cell group to ExperimentDefinitionAggregate. It is a
 * data-only command with no checks of its own.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;

[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), exposeAsEndpoint: false)]
public class ExperimentRenameComposer : CommandBase, 
                                        ICellGroupId,
                                        IComposerId
{
    /// <summary>
    /// Nullable and init-only, so it can only be set in an object initializer and may be null. The
    /// string properties in the other commands are non-nullable and settable.
    /// </summary>
    public string? Name { get; init; }

    public Guid CellGroupId { get; set; }

    public Guid ComposerId { get; set; }
}
