/*
 * Event for a new definition that carries its name; the aggregate registers no hydrator for it.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Events
{
    public class StreamExportDefinitionCreated
        : EventBase
    {
        public string ExportName
        {
            get;
            set;
        }
    }
}
