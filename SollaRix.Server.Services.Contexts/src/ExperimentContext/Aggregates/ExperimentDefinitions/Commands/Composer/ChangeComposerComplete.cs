/*
 * Addresses one composer inside one cell group by two ids and carries a new completeness flag to
 * ExperimentDefinitionAggregate. It holds no logic.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;

[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), exposeAsEndpoint: false)]
public class ChangeComposerComplete : CommandBase,
                                            IComposerId,
                                            ICellGroupId
{
    /// <summary>
    /// A plain bool with no initializer, so a command built without setting it carries false.
    /// </summary>
    public bool IsComposerComplete { get; set; }

    public Guid CellGroupId { get; set; }

    /// <summary>
    /// Together with CellGroupId, this locates the composer. Neither id alone is enough for the
    /// interfaces this class implements.
    /// </summary>
    public Guid ComposerId { get; set ; }
}
