/*
 * Event recording a composer's new description, carried as a single string on top of EventBase.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;

public class ComposerDescriptionChanged : EventBase
{
    public string Description { get; set; }
}
