using SollaRix.Server.Utils.Common.Reasons;

namespace SollaRix.Server.Utils.Common.Validation;

/// <summary>
/// The messages a validation produced, whatever their severity.
/// </summary>
public record ValidationResult
{
    public ReasonMessage[] Messages { get; init; } = [];
}
