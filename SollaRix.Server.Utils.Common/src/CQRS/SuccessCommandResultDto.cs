/*
 * Reports a successful command with an optional reason whose messages may still include warnings
 * for the caller.
 */
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using SollaRix.Server.Utils.Common.Validation;
using System.Text.Json.Serialization;

namespace SollaRix.Server.Utils.Common.CQRS;

public record SuccessCommandResultDto : ICommandResultDto
{
    /// <summary>
    /// Excluded from JSON and recomputed from Reason; a null Reason gives false.
    /// </summary>
    [JsonIgnore]
    public bool HasWarning => this.Reason?.Messages.Any(item => item.Severity == ValidationErrorEnumeration.Warning) ?? false;

    public ReasonDto? Reason { get; init; }
}
