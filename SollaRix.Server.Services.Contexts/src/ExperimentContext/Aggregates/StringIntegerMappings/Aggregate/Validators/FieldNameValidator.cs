/*
 * Rule set for any IFieldName type: the name must be non-null, non-empty and between 1 and 50
 * characters long.
 */
using FluentValidation;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Localization;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StringIntegerMappings.Aggregate.Validators;

public class FieldName<T> : ValidatorBase<T> where T : IFieldName
{
    public FieldName()
    {
        RuleFor(item => item.FieldName).NotNull().WithError(nameof(ErrorCodes.FieldNameIsNull));
        RuleFor(item => item.FieldName).NotEmpty().WithError(nameof(ErrorCodes.FieldNameIsEmpty));
        // An empty name fails both this rule and NotEmpty, so it produces two errors; a
        // 51-character name fails only this one.
        RuleFor(item => item.FieldName).Length(1, 50).WithError(nameof(ErrorCodes.FieldNameLengthInvalid));
    }
}
