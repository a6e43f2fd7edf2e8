/*
 * Command that moves one graph up in its list, identified by experiment and graph id. It has the
 * same shape as DecrementGraphOrder, so only its type says which direction to move.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands
{
    [BelongsToAggregate(typeof(GraphColumnAggregate), false)]
    public class IncrementGraphOrder : CommandBase , IGraphId, IExperimentId
    {
        public Guid ExperimentId { get; set; }
        public Guid GraphId { get; set; }
    }
}
