/*
 * Carries a query's result as an untyped value with its type name, plus an optional error reason.
 */
using SollaRix.Server.Utils.Common.Reasons.Dtos;

namespace SollaRix.Server.Utils.Common.CQRS;

public record QueryResultDto
{
    public string ValueType { get; init; }

    public object Value { get; init; }

    /// <summary>
    /// Null ErrorReason or an empty Messages array both yield false.
    /// </summary>
    public bool HasError => this.ErrorReason?.Messages.Length > 0;

    public ReasonDto? ErrorReason { get; init; }
}
