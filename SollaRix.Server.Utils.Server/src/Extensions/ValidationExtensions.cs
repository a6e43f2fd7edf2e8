/*
 * Repository checks that append ReasonMessage entries to a caller-owned list when a field value is
 * already used by another entity, plus FluentValidation shortcuts for adding warnings and testing
 * for real errors. The uniqueness checks query within the caller's SharedTransaction and report a
 * duplicate by appending a message rather than throwing.
 */
using SollaRix.Server.Utils.Common.Domains;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Validation;
using SollaRix.Server.Utils.Server.Database;
using FluentValidation;
using FluentValidation.Results;

namespace SollaRix.Server.Utils.Server.Extensions;

public static class ValidationExtensions
{
    public static async Task CheckFieldValueExistsAndNotNullAsync<T>(
        this IDefaultRepository<T> repository,
        string fieldName,
        string? fieldValue,
        Guid? identity,
        List<ReasonMessage> errorMessages,
        SharedTransaction transaction) where T : BaseEntity
    {
        // Blank or whitespace-only values get a "missing" message and no lookup; other values are
        // trimmed before querying.
        if (string.IsNullOrWhiteSpace(fieldValue))
        {
            errorMessages.Add(ReasonMessage.Validation(
                $"{fieldName} is missing",
                fieldName,
                ValidationErrorEnumeration.NotNull));
        }
        else
        {
            var existingItems = await repository.LoadAllByFieldValueAsync(fieldName, fieldValue.Trim(), transaction).ConfigureAwait(false);
            // Rows whose Id equals identity are ignored, so an entity keeping its own current
            // value is not reported as a duplicate.
            if (existingItems.Any(item => item.Id != identity))
            {
                errorMessages.Add(ReasonMessage.Validation(
                    $"{fieldName} already exists",
                    fieldName,
                    ValidationErrorEnumeration.NotNull));
            }
        }
    }

    public static async Task CheckFieldValueExistsAsync<T>(
        this IDefaultRepository<T> repository,
        string fieldName,
        string fieldValue,
        Guid? identity,
        List<ReasonMessage> errorMessages,
        SharedTransaction transaction) where T : BaseEntity
    {
        // Unlike the method above, a blank value is skipped with no message.
        if (!string.IsNullOrWhiteSpace(fieldValue))
        {
            var existingItems = await repository.LoadAllByFieldValueAsync(fieldName, fieldValue.Trim(), transaction).ConfigureAwait(false);
            if (existingItems.Any(item => item.Id != identity))
            {
                errorMessages.Add(ReasonMessage.Validation(
                    $"{fieldName} already exists",
                    fieldName,
                    ValidationErrorEnumeration.NotNull));
            }
        }
    }

    public static void AddWarning<T>(this ValidationContext<T> context, string propertyName, string errorMessage)
    {
        // Failures added here have Warning severity, so HasErrorSeverity ignores them.
        context.AddFailure(new ValidationFailure(propertyName, errorMessage) { Severity = Severity.Warning });
    }

    public static bool HasErrorSeverity(this FluentValidation.Results.ValidationResult result)
    {
        // True only when at least one failure has Error severity; warnings alone give false.
        return result.Errors.Any(i => i.Severity == Severity.Error);
    }
}
