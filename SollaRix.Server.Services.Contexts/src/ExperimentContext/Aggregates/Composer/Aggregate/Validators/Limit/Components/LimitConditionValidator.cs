/*
 * Validates a full limit condition: it pulls in the step, limit and condition id components, then
 * requires Condition, FieldId, Operator and SiPrefix to be present and FieldId to be non-empty.
 * Because T is passed to each component, ILimitCondition has to satisfy each of their type
 * constraints.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit.Components;

public class LimitConditionValidator<T> : ValidatorBase<T> where T : ILimitCondition
{
    public LimitConditionValidator()
    {
        Include(new ComposerStepId<T>());
        Include(new LimitId<T>());
        Include(new LimitConditionId<T>());

        RuleFor(item => item.Condition).NotNull().BuildWithError();
        RuleFor(item => item.FieldId).NotNull().BuildWithError();
        RuleFor(item => item.FieldId).NotEqual(System.Guid.Empty).BuildWithError();
        RuleFor(item => item.Operator).NotNull().BuildWithError();
        RuleFor(item => item.SiPrefix).NotNull().BuildWithError();
    }
}
