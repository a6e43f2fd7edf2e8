using NorraVio.Core.Extensions;
using NorraVio.Core.Reasons;

namespace NorraVio.Core.Results;

/// <summary>
/// The value of an operation or the reason it failed; it travels as JSON between the daemon and
/// its clients.
/// </summary>
public record Result<T>
{
    public T? Value { get; init; }

    public Reason? ErrorReason { get; init; }

    public bool HasError => ErrorReason is not null;
}

public static class Result
{
    public static Result<T> Ok<T>(T value) => new() { Value = value };

    public static Result<T> Fail<T>(Exception exception, string message) =>
        new() { ErrorReason = exception.GetExceptionReason(message) };

    public static Result<T> Fail<T>(Reason reason) => new() { ErrorReason = reason };
}
