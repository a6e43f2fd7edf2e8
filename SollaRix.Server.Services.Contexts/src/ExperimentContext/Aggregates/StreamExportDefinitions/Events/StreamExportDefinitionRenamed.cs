/*
 * Event carrying a definition's new name; the aggregate registers no hydrator for it.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Events
{
    public class StreamExportDefinitionRenamed
        : EventBase
    {
        public string ExportName
        {
            get;
            set;
        }
    }
}
