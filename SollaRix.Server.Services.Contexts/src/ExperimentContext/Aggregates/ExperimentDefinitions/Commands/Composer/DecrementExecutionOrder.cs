/*
 * Names a composer within a cell group and is bound to ExperimentDefinitionAggregate. It carries
 * no amount or direction, so the class name alone separates it from IncrementExecutionOrder, which
 * has the identical fields.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;

[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), exposeAsEndpoint: false)]
public class DecrementExecutionOrder : CommandBase,
                                            IComposerId,
                                            ICellGroupId
{
    /// <summary>
    /// The two ids are the whole payload. How far the order moves is not part of this command.
    /// </summary>
    public Guid CellGroupId { get; set; }

    public Guid ComposerId { get; set; }
}
