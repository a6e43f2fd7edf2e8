/*
 * Event recording removal of one logged measurement, keyed by channel id and log measurement id.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events;

public class MeasurementLogDeleted : EventBase
{
    public Guid ChannelId { get; set; }
    
    public Guid LogMeasurementId { get; set; }
}
