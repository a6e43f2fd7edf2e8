/*
 * Command data asking the ComposerAggregate to set a composer step's bandwidth to a BandwidthEnum
 * member, for the step named by ComposerStepId.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step
{
    [BelongsToAggregate(typeof(ComposerAggregate))]
    public class ChangeComposerStepBandwidth : CommandBase, IComposerStepId, IComposerStepBandwidth
    {
        /// <summary>
        /// Nullable, so an unset bandwidth arrives as null rather than as the enum default of 0.
        /// </summary>
        public BandwidthEnum? Bandwidth { get; set; }
        public Guid ComposerStepId { get; set; }
    }
}
