/*
 * Read model response for a graph column template, holding its Name and its GraphTemplate entries,
 * with id and version passed to ResponseBase.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Events;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.GraphColumnTemplates
{
    public class GraphColumnTemplate : ResponseBase
    {
        public GraphColumnTemplate(Guid responseId, long versionNumber,
        string name,List<GraphTemplate> graphTemplates) : base(responseId, versionNumber)
        {
            Name = name;
            // Stores the reference to the passed list, not a copy.
            GraphTemplates = graphTemplates;
        }

        public string Name { get; set; }
        public List<GraphTemplate> GraphTemplates { get; set; }
    }
}
