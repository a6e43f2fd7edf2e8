/*
 * Operation result that also carries the identifier of an affected entity, serialized under the
 * "entity" discriminator through IOperationResultDto.
 */
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using System.Text.Json.Serialization;

namespace SollaRix.Server.Domain.Systems.Contract.BackgroundJobs;

/// <summary>
/// Returns back the result of an operation
/// </summary>
public class EntityOperationResultDto : IOperationResultDto
{
    /// <summary>
    /// Order -1 writes Reason before EntityId and Details in JSON.
    /// </summary>
    [JsonPropertyOrder(-1)]
    public ReasonDto Reason { get; set; } = new();

    public Guid EntityId { get; set; }

    public IReadOnlyList<OperationDetailDto> Details { get; set; } = new List<OperationDetailDto>();
}
