using FluentValidation;
using FluentValidation.Results;

namespace SollaRix.Server.Contract.Infrastructure.Commands;

/// <summary>
/// Conversions between FluentValidation's findings, exceptions and the commands'
/// ValidationResult.
/// </summary>
public static class ValidationExtensions
{
    /// <summary>
    /// Keeps code, message and property; FluentValidation's severity is mapped by meaning
    /// (its numeric values run the other way: Error = 0, Info = 2).
    /// </summary>
    public static ValidationResult ToValidationResult(this ValidationFailure failure) =>
        new()
        {
            ErrorCode = failure.ErrorCode,
            ErrorMessage = failure.ErrorMessage,
            PropertyName = failure.PropertyName,
            Severity = failure.Severity.ToValidationErrorEnumeration()
        };

    public static ValidationErrorEnumeration ToValidationErrorEnumeration(this Severity severity) =>
        severity switch
        {
            Severity.Error => ValidationErrorEnumeration.Error,
            Severity.Warning => ValidationErrorEnumeration.Warning,
            _ => ValidationErrorEnumeration.Info
        };

    /// <summary>
    /// An exception becomes an Error-severity failure whose code is the exception's type name and
    /// whose message is the exception's message.
    /// </summary>
    public static ValidationFailure ToValidationFailure(this Exception exception) =>
        new(exception.GetType().Name, exception.Message)
        {
            ErrorCode = exception.GetType().Name,
            Severity = Severity.Error
        };
}
