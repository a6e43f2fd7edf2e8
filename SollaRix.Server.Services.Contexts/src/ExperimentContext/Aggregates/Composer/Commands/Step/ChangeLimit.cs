/*
 * Command data asking the ComposerAggregate to change one limit of a composer step, naming the
 * step and the limit by id and carrying the field, comparison, threshold, prefix, next-step jump
 * and loop count.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step
{
    [BelongsToAggregate(typeof(ComposerAggregate))]
    public class ChangeLimit : CommandBase, ILimit, IComposerStepId, ILimitId
    {
        public Guid LimitId { get; set; }
        public Guid FieldId { get; set; }
        /// <summary>
        /// Nullable here, while LimitCreated stores CompareEnum and SiPrefixEnum as non-nullable
        /// values.
        /// </summary>
        public CompareEnum? Operator { get; set; }
        /// <summary>
        /// A double, unlike the decimal values of the step commands.
        /// </summary>
        public Double Value { get; set; }
        public bool SwitchNext { get; set; }
        public Guid NextStepId { get; set; }
        public SiPrefixEnum? SiPrefix { get; set; }
        public Guid ComposerStepId { get; set; }
        public Int32 Loops { get; set; }
    }
}
