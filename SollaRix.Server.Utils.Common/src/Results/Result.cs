using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Validation;

namespace SollaRix.Server.Utils.Common.Results;

/// <summary>
/// A value or the reason why there is none. ErrorReason may also hold warnings next to a valid
/// value; only messages with Error severity make it an error. A value type, so default is an
/// empty success.
/// </summary>
public readonly record struct Result<T>
{
    public T Value { get; init; }

    public Reason? ErrorReason { get; init; }

    public bool HasError => ErrorReason?.HasErrors ?? false;
}

/// <summary>
/// Factories for <see cref="Result{T}"/>.
/// </summary>
public static class Result
{
    public static Result<T> Ok<T>(T value) => new() { Value = value };

    public static Result<T> Fail<T>(Exception exception, string message) => new() { ErrorReason = exception.GetExceptionReason(message) };

    public static Result<T> Fail<T>(string message) => CustomFail<T>(message);

    /// <summary>
    /// The message is put before the messages of the given reason.
    /// </summary>
    public static Result<T> Fail<T>(Reason? reason, string message)
        => new() { ErrorReason = new Reason([ReasonMessage.CreateCustomReason(message, ValidationErrorEnumeration.Error), .. reason?.Messages ?? []]) };

    public static Result<T> CustomFail<T>(string message)
        => new() { ErrorReason = new Reason(ReasonMessage.CreateCustomReason(message, ValidationErrorEnumeration.Error)) };

    /// <summary>
    /// Keeps the exception's reason and puts the description before it.
    /// </summary>
    public static Result<T> ChainFail<T>(ReasonException reasonException, string description) => Fail<T>(reasonException.Reason, description);

    /// <summary>
    /// Carries the failed result's reason over to a result of another type, description first.
    /// </summary>
    public static Result<TResult> ChainFail<TResult, TSource>(Result<TSource> result, string description) => Fail<TResult>(result.ErrorReason, description);

    /// <summary>
    /// A result with a warning only: HasError stays false.
    /// </summary>
    public static Result<T> Warning<T>(Exception exception, string message)
        => new()
        {
            ErrorReason = new Reason(exception.GetExceptionReason(message).Messages
                .Select(m => m with { Severity = ValidationErrorEnumeration.Warning }).ToArray())
        };
}

public static class ResultExtensions
{
    /// <summary>
    /// The reason's messages in one line, or an empty string when there is no reason.
    /// </summary>
    public static string ToErrorMessage<T>(this Result<T> result) => result.ErrorReason?.ToString() ?? string.Empty;
}
