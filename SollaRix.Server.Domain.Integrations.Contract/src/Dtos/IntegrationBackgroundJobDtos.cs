using SollaRix.Server.Utils.Common.Reasons.Dtos;

namespace SollaRix.Server.Domain.Integrations.Contract.Dtos;


/// <summary>DTO for background job result for streaming download purpose.</summary>
public record IntegrationBackgroundJobDownloadResultDto : IIntegrationBackgroundJobResultDto
{
    /// <summary>Full Filename (with extension)</summary>
    public required string FileName { get; init; }
    /// <summary>Size of the file in bytes.</summary>
    public required long FileSize   { get; init; }

    /// <summary>
    /// Optional reason attached to this download result; it may be null, so readers must handle its
    /// absence.
    /// </summary>
    public ReasonDto? Reason { get; init; }
}

/// <summary>DTO for background job result for referring to the entity id of data to be retrieved.</summary>
public record IntegrationBackgroundJobEntityResultDto : IIntegrationBackgroundJobResultDto
{
    /// <summary>Guid identifier of the entity about which information has been requested.</summary>
    public required Guid EntityId { get; init; }

    /// <summary>
    /// Optional reason attached to this entity result; it may be null.
    /// </summary>
    public ReasonDto? Reason { get; init; }
}
