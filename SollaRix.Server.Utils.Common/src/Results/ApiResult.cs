using SollaRix.Server.Utils.Common.Reasons;

namespace SollaRix.Server.Utils.Common.Results;

/// <summary>
/// The answer of a PAT-Tester hub call: no value, only whether it failed and why.
/// </summary>
public record ApiResult
{
    public Reason? ErrorReason { get; init; }

    public bool HasErrors => ErrorReason?.HasErrors ?? false;
}

/// <summary>
/// The answer of a PAT-Tester hub call that returns a value.
/// </summary>
public record ApiResult<T> : ApiResult
{
    public T Value { get; init; } = default!;
}
