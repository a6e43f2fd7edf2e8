/*
 * Command that deletes a graph column and declares no fields beyond what CommandBase supplies.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators.Components;


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands
{
    /// <summary>
    /// Bound to GraphColumnAggregate, passing false like most commands here.
    /// </summary>
    [BelongsToAggregate(typeof(GraphColumnAggregate), false)]
    public class DeleteGraphColumn: CommandBase
    {

    }
}
