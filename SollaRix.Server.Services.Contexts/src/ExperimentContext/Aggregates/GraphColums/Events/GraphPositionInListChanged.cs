/*
 * Event giving a graph's new position in its list, raised for an experiment and graph.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Events
{
    public class GraphPositionInListChanged : EventBase
    {
        public Guid ExperimentId { get; set; }
        public Guid GraphId { get; set; }
        public int PositionInList { get; set; }

        public GraphPositionInListChanged()
        {
        }
    }
}
