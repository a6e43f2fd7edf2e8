/*
 * Command data asking the ComposerAggregate to set a composer step's voltage value type to a
 * VoltageValueTypeEnum member, for the step named by ComposerStepId.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step
{
    [BelongsToAggregate(typeof(ComposerAggregate))]
    public class ChangeComposerStepVoltageValueType : CommandBase, IComposerStepId, IComposerStepVoltageValueType
    {
        public Guid ComposerStepId { get; set; }
        /// <summary>
        /// Null when no value type is given, rather than the enum default of 0.
        /// </summary>
        public VoltageValueTypeEnum? VoltageValueType { get; set; }
    }
}
