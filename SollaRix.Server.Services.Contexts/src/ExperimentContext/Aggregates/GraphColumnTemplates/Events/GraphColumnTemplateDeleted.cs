/*
 * Event marking a graph column template deleted; it adds no data to EventBase.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Events;

public class GraphColumnTemplateDeleted : EventBase
{

}
