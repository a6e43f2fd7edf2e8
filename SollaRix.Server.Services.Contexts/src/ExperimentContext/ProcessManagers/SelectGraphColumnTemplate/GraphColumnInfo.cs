/*
 * Pairs a graph column's id with its graphs; the list starts empty, never null.
 */
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.SelectGraphColumnTemplate
{
    public class GraphColumnInfo
    {
        public Guid GraphColumnId { get; set; }

        public List<GraphInfo> GraphInfo { get; set; } = new();
    }
}
