/*
 * Command data asking the ComposerAggregate to set a composer step's amplitude, a decimal scaled
 * by an optional SI prefix, for the step named by ComposerStepId; it holds no logic.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step
{
    [BelongsToAggregate(typeof(ComposerAggregate))]
    public class ChangeComposerStepAmplitude : CommandBase, IComposerStepId, IComposerStepAmplitude
    {
        public Decimal Amplitude { get; set; }
        /// <summary>
        /// Null means no prefix was given, rather than defaulting the enum to 0.
        /// </summary>
        public SiPrefixEnum? SiPrefix { get; set; }
        public Guid ComposerStepId { get; set; }
    }
}
