/*
 * Extension methods that give FluentValidation rules a severity and a generated error code, and
 * turn FluentValidation results into the application's own ValidationResult. Each BuildWith method
 * sets the rule's severity and then stamps an error code on the rule's current component. The
 * overloads that take a name delegate set the display name first and then defer to the plain
 * overload. When the results are converted, each failure's severity is mapped to a
 * ValidationErrorEnumeration value.
 */
using System;
using System.Linq;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Validation;
using FluentValidation;

namespace SollaRix.Server.Utils.Server.Validation;

public static class ValidationExtensions
{
    public static void BuildWithError<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule)
    {
        // The Error and Info variants return void, so they end a rule chain; only the plain
        // Warning variant returns the options for further chaining.
        rule.WithSeverity(Severity.Error).Configure(cfg => cfg.SetErrorCodeToErrorType());
    }
    public static void BuildWithError<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule, Func<T, string> withPropertyName)
    {
        rule.WithName(withPropertyName);
        rule.BuildWithError();
    }
    public static IRuleBuilderOptions<T, TProperty> BuildWithWarning<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule)
    {
        return rule.WithSeverity(Severity.Warning).Configure(cfg => cfg.SetErrorCodeToErrorType());
    }
    public static void BuildWithWarning<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule, Func<T, string> withPropertyName)
    {
        rule.WithName(withPropertyName);
        rule.BuildWithWarning();
    }
    public static void BuildWithInfo<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule)
    {
        rule.WithSeverity(Severity.Info).Configure(cfg => cfg.SetErrorCodeToErrorType());
    }
    public static void BuildWithInfo<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule, Func<T, string> withPropertyName)
    {
        rule.WithName(withPropertyName);
        rule.BuildWithInfo();
    }
    /// <summary>
    /// Info is reported as Message, and any undefined Severity value throws.
    /// </summary>
    public static ValidationErrorEnumeration ToValidationErrorEnumeration(this Severity severity) => severity switch
    {
        Severity.Error => ValidationErrorEnumeration.Error,
        Severity.Warning => ValidationErrorEnumeration.Warning,
        Severity.Info => ValidationErrorEnumeration.Message,
        _ => throw new ArgumentOutOfRangeException(nameof(severity), severity, null)
    };

    private static void SetErrorCodeToErrorType<T, TProperty>(this IValidationRule<T, TProperty> validationRule)
    {
        // Type names of generic validators carry an arity suffix, so a rule on "Name" using
        // FileNameConformValidator yields "Name_FileNameConformValidator`2".
        var componentNames = validationRule.Components.Select(item => item.GetType().Name);
        var joinedNames = string.Join("_", componentNames);
        // Only the current (last added) component gets the code; a rule without a property name
        // uses "Null" as its prefix.
        validationRule.Current.ErrorCode = string.Concat(validationRule.PropertyName ?? "Null", "_", joinedNames);
    }
}

public static class ValidationResultExtensions
{
    public static ValidationResult ToValidationResult(this FluentValidation.Results.ValidationResult fluentResult)
    {
        return new ValidationResult
        {
            Messages = fluentResult.Errors
                .Select(validationFailure =>
                {
                    // Each failure keeps its message, property name and mapped severity, in the
                    // order FluentValidation reported them.
                    return ReasonMessage.Validation(validationFailure.ErrorMessage, validationFailure.PropertyName, validationFailure.Severity.ToValidationErrorEnumeration());
                })
                .ToArray()
        };
    }
}
