/*
 * Marks aggregate events that carry the Guid of the composer step they concern.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events;

public interface IComposerStepId : IAggregateEvent
{
    Guid ComposerStepId { get; set; }
}
