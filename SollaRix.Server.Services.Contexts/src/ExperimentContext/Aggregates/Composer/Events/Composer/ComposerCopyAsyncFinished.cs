/*
 * Event marking that an asynchronous composer copy finished; it adds no members to EventBase.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;

public class ComposerCopyAsyncFinished : EventBase
{
}
