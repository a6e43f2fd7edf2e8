/*
 * Event with no payload, recording that hardware data reduction was enabled.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment
{
    public class HardwareDataReductionEnabled : EventBase
    {
    }
}
