/*
 * Carries one cell group id to ExperimentDefinitionAggregate and nothing else. It shares its
 * namespace with the test cell sync commands even though it sits at a different path.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

namespace 
    SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;

[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), exposeAsEndpoint: false)]
public class ExperimentFinishChangeNumberOfCells : CommandBase,
                                                 ICellGroupId
{
    /// <summary>
    /// The sole payload beyond what CommandBase holds.
    /// </summary>
    public Guid CellGroupId { get; set; }
}
