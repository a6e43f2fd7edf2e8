/*
 * Identifies one composer inside one cell group for removal and is bound to
 * ExperimentDefinitionAggregate. It carries nothing else, only the pair of ids.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;

[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), exposeAsEndpoint: false)]
public class ExperimentRemoveComposer : CommandBase,
                                        IComposerId,
                                        ICellGroupId
{
    /// <summary>
    /// Both this id and ComposerId are needed, because the composer is located within a particular
    /// cell group.
    /// </summary>
    public Guid CellGroupId { get; set; }

    public Guid ComposerId { get; set; }
}
