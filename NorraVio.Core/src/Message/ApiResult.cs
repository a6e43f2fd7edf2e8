using NorraVio.Core.Extensions;
using NorraVio.Core.Reasons;

namespace NorraVio.Core.Message;

/// <summary>
/// The answer of a SignalR hub method to the server: success, or the reason it failed.
/// </summary>
public record ApiResult
{
    public Reason? ErrorReason { get; init; }

    public bool HasErrors => ErrorReason is not null;

    public static ApiResult Ok() => new();

    public static ApiResult<T> Ok<T>(T value) => new() { Value = value };

    public static ApiResult Fail(string message) => new() { ErrorReason = (Reason)message };

    public static ApiResult Fail(Exception exception, string message) => new() { ErrorReason = exception.GetExceptionReason(message) };

    public static ApiResult<T> Fail<T>(string message) => new() { ErrorReason = (Reason)message };

    public static ApiResult<T> Fail<T>(Exception exception, string message) => new() { ErrorReason = exception.GetExceptionReason(message) };
}

/// <summary>
/// The answer of a SignalR hub method that returns a value; Value is unset when it failed.
/// </summary>
public record ApiResult<T> : ApiResult
{
    public T? Value { get; init; }
}
