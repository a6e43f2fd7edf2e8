/*
 * Names one graph by id and name, as an entry in a graph column's list.
 */
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.SelectGraphColumnTemplate
{
    public class GraphInfo
    {
        public Guid GraphId { get; set; }
        public string Name { get; set; }
    }
}
