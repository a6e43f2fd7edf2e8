using System.Reflection;
using FluentValidation;

namespace SollaRix.Server.Contract.Localization;

/// <summary>
/// Validation messages addressed by code: the code is the name of one of these fields, the text
/// its value. Validators use nameof(ErrorCodes.X) with WithError, so a code cannot be misspelt.
/// </summary>
public static class ErrorCodes
{
    public const string StringValueIsNull = "The text value must not be null.";
    public const string InvalidIntegerValue = "The integer value must be 1 or greater.";
    public const string FieldNameIsNull = "The field name must not be null.";
    public const string FieldNameIsEmpty = "The field name must not be empty.";
    public const string FieldNameLengthInvalid = "The field name must be 1 to 50 characters long.";

    /// <summary>
    /// The message of a code, or the code itself when there is no message for it.
    /// </summary>
    public static string GetMessage(string errorCode) =>
        typeof(ErrorCodes).GetField(errorCode, BindingFlags.Public | BindingFlags.Static)?.GetRawConstantValue() as string
        ?? errorCode;
}

public static class ErrorCodeRuleExtensions
{
    /// <summary>
    /// Marks the rule's failure as an error with the given code and the code's message.
    /// </summary>
    public static IRuleBuilderOptions<T, TProperty> WithError<T, TProperty>(
        this IRuleBuilderOptions<T, TProperty> rule, string errorCode) =>
        rule.WithErrorCode(errorCode)
            .WithMessage(ErrorCodes.GetMessage(errorCode))
            .WithSeverity(Severity.Error);
}
