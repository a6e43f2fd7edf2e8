/*
 * Command data asking the ComposerAggregate to change a composer step's recording criteria: deltas
 * for V12, V1R, V2R, current and time, all set together in one command for the step named by
 * ComposerStepId.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step
{
    [BelongsToAggregate(typeof(ComposerAggregate))]
    public class ChangeComposerStepRecordingCriteria : CommandBase, IComposerStepRecordingCriteria, IComposerStepId
    {
        /// <summary>
        /// Each voltage and current delta has its own nullable prefix, paired by name with a
        /// decimal below.
        /// </summary>
        public SiPrefixEnum? DeltaVoltageV12Prefix { get; set; }
        public SiPrefixEnum? DeltaVoltageV1RPrefix { get; set; }
        public SiPrefixEnum? DeltaVoltageV2RPrefix { get; set; }
        public SiPrefixEnum? DeltaCurrentIMilliAmperePrefix { get; set; }

        public Guid ComposerStepId { get; set; }
        public decimal DeltaVoltageV12 { get; set; }
        public decimal DeltaVoltageV1R { get; set; }
        public decimal DeltaVoltageV2R { get; set; }
        public decimal DeltaCurrentIMilliAmpere { get; set; }
        /// <summary>
        /// The only delta without a prefix field; its name fixes the unit as seconds.
        /// </summary>
        public decimal DeltaTimeInSeconds { get; set; }
    }
}
