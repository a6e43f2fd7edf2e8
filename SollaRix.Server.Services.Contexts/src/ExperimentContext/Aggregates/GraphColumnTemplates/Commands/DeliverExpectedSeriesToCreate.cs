/*
 * Command passing an experiment id and a map from string keys to integer counts; the aggregate
 * sets both on ExpectedSeriesToCreateDelivered once validation passes.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Commands
{
    [BelongsToAggregate(typeof(GraphColumnTemplateAggregate), false)]
    public class DeliverExpectedSeriesToCreate : CommandBase
    {
        public Guid ExperimentId { get; set; }

        public Dictionary<string, int> NumberOfSeriesToCreateInFieldLists { get; set; } = new Dictionary<string, int>();
    }
}
