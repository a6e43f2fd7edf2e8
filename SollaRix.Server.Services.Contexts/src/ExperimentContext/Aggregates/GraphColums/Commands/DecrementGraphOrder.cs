/*
 * Command that moves one graph down in its list, identified by experiment and graph id. It has the
 * same shape as IncrementGraphOrder and differs only by type.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands
{
    [BelongsToAggregate(typeof(GraphColumnAggregate), false)]
    public class DecrementGraphOrder : CommandBase , IGraphId, IExperimentId
    {
        public Guid ExperimentId { get; set; }
        public Guid GraphId { get; set; }
    }
}
