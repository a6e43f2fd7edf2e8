/*
 * Event recording a new graph column template with its name and its graph templates; the list
 * starts empty rather than null.
 */
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Events;

public class GraphColumnTemplateCreated : EventBase
{
    public string Name{ get; set; }
    public List<GraphTemplate> GraphTemplates { get; set; } = new();
}
