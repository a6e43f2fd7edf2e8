/*
 * Event recording a new limit on a composer step, with the field, comparison, threshold, next-step
 * jump, loop count and prefix all held as non-nullable values.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Step
{
    public class LimitCreated: EventBase, IComposerStepId, ILimitId
    {
        public Guid ComposerStepId { get; set; }
        public Guid LimitId { get; set; }
        public Guid FieldId { get; set; }
        public CompareEnum Operator { get; set; }
        /// <summary>
        /// Stored as a double, like ChangeLimit.Value.
        /// </summary>
        public Double Value { get; set; }
        public bool SwitchNext { get; set; }
        public Guid NextStepId { get; set; }
        public int Loops { get; set; }
        public SiPrefixEnum SiPrefix { get; set; }
    }
}
