/*
 * Records a new destination template as a Uri together with a serialisation that cannot be null;
 * its hydrator only marks the snapshot as having a template.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.StreamExportDefinitions;
using SollaRix.Server.Contract.Infrastructure;
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Events
{
    public class ExportDestinationTemplateChanged
        : EventBase
    {
        public Uri DestinationTemplate
        {
            get;
            set;
        }

        public ExportSerialisationEnum ExportSerialisation
        {
            get;
            set;
        }
    }
}
