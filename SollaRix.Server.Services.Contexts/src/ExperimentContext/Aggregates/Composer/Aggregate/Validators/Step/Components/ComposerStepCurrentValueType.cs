/*
 * Checks any step exposing a current value type and reports an error when that value is null; the
 * single rule is registered in the constructor and finished by BuildWithError.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public class ComposerStepCurrentValueType<T> : ValidatorBase<T> where T : IComposerStepCurrentValueType
{
    public ComposerStepCurrentValueType()
    {
        // CurrentValueTypeEnum
        this.RuleFor(item => item.CurrentValueType)
            .NotNull()
            .BuildWithError();
    }
}
