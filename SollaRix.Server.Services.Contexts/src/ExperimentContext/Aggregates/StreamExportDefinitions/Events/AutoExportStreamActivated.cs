/*
 * Event with no payload; its hydrator sets AutoExportMeasurementsActivated to true.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Events
{
    public class AutoExportStreamActivated : EventBase
    {
    }
}
