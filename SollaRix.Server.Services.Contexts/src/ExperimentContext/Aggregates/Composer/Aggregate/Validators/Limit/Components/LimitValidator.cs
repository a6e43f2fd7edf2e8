/*
 * Validates a limit definition: it reuses the step and limit id components, requires FieldId,
 * Operator and SiPrefix, requires a non-empty NextStepId only when SwitchNext is false, and bounds
 * Loops.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit.Components;

public class LimitValidator<T> : ValidatorBase<T> where T : ILimit
{
    public LimitValidator()
    {
        Include(new ComposerStepId<T>());
        Include(new LimitId<T>());

        RuleFor(item => item.FieldId).NotNull().BuildWithError();
        RuleFor(item => item.FieldId).NotEqual(System.Guid.Empty).BuildWithError();
        RuleFor(item => item.Operator).NotNull().BuildWithError();
        RuleFor(item => item.SiPrefix).NotNull().BuildWithError();
        // When SwitchNext is anything but false, NextStepId is not checked at all, so it may be
        // null or empty.
        When(item => item.SwitchNext == false, () =>
        {
            RuleFor(item => item.NextStepId).NotNull().BuildWithError();
            RuleFor(item => item.NextStepId).NotEqual(System.Guid.Empty).BuildWithError();
        });
        RuleFor(item => item.Loops).NotNull().BuildWithError();
        // Both ends are inclusive: 0 and 1000000 pass, while -1 and 1000001 fail with the fixed
        // message.
        RuleFor(item => item.Loops).InclusiveBetween(0, 1000000).WithMessage(
            _ => $"Value must be between 0 and 1000000").BuildWithError();
    }
}
