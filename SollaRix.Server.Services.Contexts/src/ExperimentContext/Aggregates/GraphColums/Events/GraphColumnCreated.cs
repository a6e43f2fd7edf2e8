/*
 * Event recording a new graph column's name, its default flag and a source column id.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Events
{
    public class GraphColumnCreated : EventBase
    {
        public string Name { get; set; }
        /// <summary>
        /// CreateGraphColumn has no matching field, so this is set when the event is raised.
        /// </summary>
        public Guid SourceGraphColumnId { get; set; }
        public bool IsDefaultGraphColumn { get; set; }

    }
}
