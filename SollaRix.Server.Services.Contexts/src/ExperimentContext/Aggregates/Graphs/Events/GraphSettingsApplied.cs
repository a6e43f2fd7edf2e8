/*
 * Event payload carrying only an experiment id beyond EventBase's members.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;

public class GraphSettingsApplied : EventBase
{
    public Guid ExperimentId { get; set; }
}
