/*
 * Carries a single cell group id to ExperimentDefinitionAggregate and nothing else. The class name
 * marks which step it signals.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;

[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), exposeAsEndpoint: false)]
public class ExperimentFinishCreateCellGroup : CommandBase,
        ICellGroupId
{
    /// <summary>
    /// The only payload. All other context comes from CommandBase or the dispatcher.
    /// </summary>
    public Guid CellGroupId { get; set; }
}
