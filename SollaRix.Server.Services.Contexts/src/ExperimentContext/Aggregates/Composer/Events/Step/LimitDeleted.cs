/*
 * Event recording that a limit was removed from a composer step, naming both the step and the
 * limit by id.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Step
{
    public class LimitDeleted: EventBase, IComposerStepId, ILimitId
    {
        public Guid ComposerStepId { get; set; }
        public Guid LimitId { get; set; }
    }
}
