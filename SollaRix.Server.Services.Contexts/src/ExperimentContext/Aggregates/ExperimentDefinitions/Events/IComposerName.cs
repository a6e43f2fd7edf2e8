/*
 * Exposes a read-write ComposerName string on aggregate events implementing this interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events;

public interface IComposerName : IAggregateEvent
{
    string ComposerName { get; set; }
}
