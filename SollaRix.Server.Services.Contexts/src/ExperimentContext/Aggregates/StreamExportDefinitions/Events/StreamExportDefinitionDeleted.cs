/*
 * Event with no payload whose hydrator marks the definition as deleted.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Events
{
    public class StreamExportDefinitionDeleted
        : EventBase
    {
    }
}
