/*
 * Command data asking the ComposerAggregate to set a composer step's current range to a
 * CurrentRangeEnum member, for the step named by ComposerStepId.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step
{
    [BelongsToAggregate(typeof(ComposerAggregate))]
    public class ChangeComposerStepCurrentRange : CommandBase, IComposerStepCurrentRange, IComposerStepId
    {
        /// <summary>
        /// Null when no range is given, rather than the enum default of 0.
        /// </summary>
        public CurrentRangeEnum? CurrentRange { get; set; }
        public Guid ComposerStepId { get; set; }
    }
}
