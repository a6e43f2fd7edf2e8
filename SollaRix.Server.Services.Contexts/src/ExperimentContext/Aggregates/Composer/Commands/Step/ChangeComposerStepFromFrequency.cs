/*
 * Command data asking the ComposerAggregate to set the frequency a composer step starts from, a
 * decimal scaled by an optional SI prefix, for the step named by ComposerStepId.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step
{
    [BelongsToAggregate(typeof(ComposerAggregate))]
    public class ChangeComposerStepFromFrequency : CommandBase, IComposerStepId, IComposerStepFromFrequency
    {
        public Decimal FromFrequency { get; set; }
        /// <summary>
        /// Null means no prefix was given, rather than the enum default of 0.
        /// </summary>
        public SiPrefixEnum? SiPrefix { get; set; }
        public Guid ComposerStepId { get; set; }
    }
}
