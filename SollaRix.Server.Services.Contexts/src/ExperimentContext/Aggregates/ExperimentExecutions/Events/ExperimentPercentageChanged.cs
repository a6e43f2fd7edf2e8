/*
 * Event carrying a decimal percentage at experiment level, with the experiment's id and name.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events;

public class ExperimentPercentageChanged : EventBase
{
    public string ExperimentName { get; set; }

    public Guid ExperimentId { get; set; }

    public decimal Percentage { get; set; }
}
