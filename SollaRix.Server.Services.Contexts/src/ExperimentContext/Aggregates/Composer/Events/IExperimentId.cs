/*
 * Marks aggregate events that carry the Guid of the experiment they concern.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events;

public interface IExperimentId : IAggregateEvent
{
    Guid ExperimentId { get; set; }
}
