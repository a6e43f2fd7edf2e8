namespace SollaRix.Server.Contract.Infrastructure.Tools.Results;

/// <summary>
/// Builds Result&lt;T&gt; values: Ok carries a value, Fail carries the exception and a reason and
/// leaves the value at its default.
/// </summary>
public static class Result
{
    public static Result<T> Ok<T>(T value) => new(string.Empty, null!, value);

    public static Result<T> Fail<T>(Exception exception, string errorReason) => new(errorReason, exception, default!);
}
