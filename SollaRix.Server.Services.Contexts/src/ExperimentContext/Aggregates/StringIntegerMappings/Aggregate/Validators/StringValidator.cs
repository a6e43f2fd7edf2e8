/*
 * Rule set for any IStringValue type that requires only a non-null string; an empty string still
 * passes.
 */
using FluentValidation;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Localization;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StringIntegerMappings.Aggregate.Validators;

public class StringValue<T> : ValidatorBase<T> where T : IStringValue
{
    public StringValue()
    {
        RuleFor(item => item.StringValue).NotNull().WithError(nameof(ErrorCodes.StringValueIsNull));
    }
}
