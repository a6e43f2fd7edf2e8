/*
 * Event with no payload; its hydrator sets AutoExportMeasurementsActivated back to false.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Events
{
    public class AutoExportStreamDeactivated : EventBase
    {
    }
}
