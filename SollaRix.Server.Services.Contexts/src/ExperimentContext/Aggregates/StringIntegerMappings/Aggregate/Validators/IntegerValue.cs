/*
 * Rule set for any IIntegerValue type: the value must be at least 1, so zero and negative numbers
 * fail with InvalidIntegerValue.
 */
using FluentValidation;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Localization;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StringIntegerMappings.Aggregate.Validators;

public class IntegerValue<T> : ValidatorBase<T> where T : IIntegerValue
{
    public IntegerValue()
    {
        RuleFor(item => item.IntegerValue).GreaterThanOrEqualTo(1).WithError(nameof(ErrorCodes.InvalidIntegerValue));
    }
}
