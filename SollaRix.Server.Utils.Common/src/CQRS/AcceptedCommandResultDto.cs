/*
 * Command result holding an operation and an optional reason whose message severities are
 * summarized into two flags that are left out of JSON output.
 */
using System.Text.Json.Serialization;
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using SollaRix.Server.Utils.Common.Validation;

namespace SollaRix.Server.Utils.Common.CQRS;

public record AcceptedCommandResultDto : ICommandResultDto
{
    public required OperationDto Operation { get; init; }
    /// <summary>
    /// With no reason, or no message of Error severity, this yields false, and HasWarning works the
    /// same way for Warning.
    /// </summary>
    [JsonIgnore] public bool HasError => Reason?.Messages.Any(item => item.Severity == ValidationErrorEnumeration.Error) ?? false;
    [JsonIgnore] public bool HasWarning => Reason?.Messages.Any(item => item.Severity == ValidationErrorEnumeration.Warning) ?? false;
    public ReasonDto? Reason { get; init; }
}
