/*
 * Identifies a condition by three inherited ids: its limit, itself and its step. It adds a
 * nullable condition kind, a field, a nullable operator, a double value and a nullable prefix.
 * Missing enum values read as null.
 */
using CompareEnum = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer.CompareEnum;
using ComposerLimitsConditionEnum = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer.ComposerLimitsConditionEnum;
using SiPrefixEnum = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer.SiPrefixEnum;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit.Components;

public interface ILimitCondition : ILimitId, ILimitConditionId, IComposerStepId
{
    ComposerLimitsConditionEnum? Condition { get; set; }
    Guid FieldId { get; set; }
    CompareEnum? Operator { get; set; }
    double Value { get; set; }
    SiPrefixEnum? SiPrefix { get; set; }
}
