/*
 * Lets any aggregate event expose a read-write IsExperimentComposer flag through one shared
 * interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events;

public interface IIsExperimentComposer : IAggregateEvent
{

    bool IsExperimentComposer { get; set; }
}
