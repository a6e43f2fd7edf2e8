/*
 * Event carrying only the id of the graph taken out of its column.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Events
{
    public class GraphRemoved : EventBase
    {
        public Guid GraphId { get; set; }

        public GraphRemoved()
        {
        }
    }
}
