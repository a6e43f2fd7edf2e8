/*
 * Command that creates a graph column template; the aggregate takes it through its public
 * constructor rather than a processor. GraphTemplates starts empty, which
 * CreateGraphColumnTemplateValidator rejects until at least one template is added.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Events;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Commands
{
    [BelongsToAggregate(typeof(GraphColumnTemplateAggregate), true)]
    public class CreateGraphColumnTemplate : CommandBase
    {
        public string? Name { get; set; }
        public List<GraphTemplate> GraphTemplates { get; set; } = new List<GraphTemplate>();
    }
}
