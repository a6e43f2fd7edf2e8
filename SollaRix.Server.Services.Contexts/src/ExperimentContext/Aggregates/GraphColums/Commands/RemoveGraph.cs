/*
 * Command that takes one graph out of a graph column by its id alone.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands
{
    [BelongsToAggregate(typeof(GraphColumnAggregate), false)]
    public class RemoveGraph : CommandBase , IGraphId
    {
        /// <summary>
        /// Unlike AddGraph and the order commands, no ExperimentId travels with this id.
        /// </summary>
        public Guid GraphId { get; set; }
    }
}
