using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using System.Text.Json.Serialization;

namespace SollaRix.Server.Domain.Systems.Contract.BackgroundJobs;

public class DownloadOperationResultDto : IOperationResultDto
{
    /// <summary>
    /// Order -2 puts Reason first, ahead of FileName at -1; other properties default to 0 and
    /// follow.
    /// </summary>
    [JsonPropertyOrder(-2)]
    public ReasonDto Reason { get; set; } = new();

    /// <summary>
    /// Starts as an empty list, so a result with no details serializes as [] rather than null.
    /// </summary>
    public IReadOnlyList<OperationDetailDto> Details { get; set; } = new List<OperationDetailDto>();

    [JsonPropertyOrder(-1)]
    public string FileName { get; set; } = string.Empty;

    public string FilePath { get; set; } = string.Empty;

    public long FileSize { get; set; }
}
