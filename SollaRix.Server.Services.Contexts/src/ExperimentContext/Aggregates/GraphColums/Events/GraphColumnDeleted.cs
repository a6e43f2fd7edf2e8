/*
 * Event with no data beyond EventBase, recording that a graph column was deleted.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Events
{
    public class GraphColumnDeleted : EventBase
    {
        public GraphColumnDeleted()
        {
        }
    }
}
