/*
 * Operation result reporting success, serialized under the "success" discriminator and holding
 * only Reason and Details.
 */
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using System.Text.Json.Serialization;

namespace SollaRix.Server.Domain.Systems.Contract.BackgroundJobs;

/// <summary>
/// Returns back the success of an operation
/// </summary>
public class SuccessOperationResultDto : IOperationResultDto
{
    /// <summary>
    /// Order -1 writes Reason ahead of Details in JSON.
    /// </summary>
    [JsonPropertyOrder(-1)]
    public ReasonDto Reason { get; set; } = new();

    public IReadOnlyList<OperationDetailDto> Details { get; set; } = new List<OperationDetailDto>();
}
