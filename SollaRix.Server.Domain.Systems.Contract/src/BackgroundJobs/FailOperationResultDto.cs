using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using System.Text.Json.Serialization;

namespace SollaRix.Server.Domain.Systems.Contract.BackgroundJobs;

/// <summary>
/// Returns back the failure result of an operation
/// </summary>
public class FailOperationResultDto : IOperationResultDto
{
    /// <summary>
    /// Order -1 keeps Reason ahead of Details in the JSON output.
    /// </summary>
    [JsonPropertyOrder(-1)]
    public ReasonDto Reason { get; set; } = new();

    /// <summary>
    /// Empty by default; a failure with no details still serializes as [].
    /// </summary>
    public IReadOnlyList<OperationDetailDto> Details { get; set; } = new List<OperationDetailDto>();
}
