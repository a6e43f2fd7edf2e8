/*
 * Carries one timestamped output line of a background job, with its severity, as an immutable
 * server DTO.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Integrations.Contract.Dtos;


public record IntegrationBackgroundJobLogEntryDto : IServerDto
{
    public required DateTimeOffset             Timestamp { get; init; }
    public required IntegrationBackgroundJobLogSeverity Severity  { get; init; }
    public required string   Message { get; init; }
}
