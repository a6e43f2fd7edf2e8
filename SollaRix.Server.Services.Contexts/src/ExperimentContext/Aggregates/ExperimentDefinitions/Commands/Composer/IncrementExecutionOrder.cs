/*
 * Names a composer within a cell group for ExperimentDefinitionAggregate. It carries no amount,
 * which makes it the field-for-field twin of DecrementExecutionOrder, separated only by its type.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;

[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), exposeAsEndpoint: false)]
public class IncrementExecutionOrder : CommandBase,
                                        IComposerId,
                                        ICellGroupId
{
    /// <summary>
    /// Only the two ids are sent, so the size of any step is not part of this command.
    /// </summary>
    public Guid CellGroupId { get; set; }

    public Guid ComposerId { get; set; }
}
