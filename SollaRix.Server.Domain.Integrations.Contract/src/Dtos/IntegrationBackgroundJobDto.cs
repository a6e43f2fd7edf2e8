using System.Collections.Generic;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Integrations.Contract.Dtos;


/// <summary>
/// State of one background job. StartedOn and FinishedOn are nullable, so a job that has not
/// started or finished carries no value for them, while HasError and OutputLines must always be
/// set.
/// </summary>
public record IntegrationBackgroundJobDto : IServerDto
{
    /// <summary>
    /// Identifier of the job; required on every instance.
    /// </summary>
    public required Guid   Id        { get; init; }
    /// <summary>Name of the job which describes what should be done in the background.</summary>
    public required string Name      { get; init; }
    /// <summary>Date and time when this job was started as an ISO 8601 UTC formatted string.</summary>
    public DateTimeOffset? StartedOn { get; init; }
    /// <summary>Date and time when this job was finished as an ISO 8601 UTC formatted string.</summary>
    public DateTimeOffset? FinishedOn { get; init; }
    /// <summary>Indicates if any problems occured during the execution of this job.</summary>
    public required bool   HasError  { get; init; }

    /// <summary>Optional output from job.  The exact content of it depends on what generated it.</summary>
    public IIntegrationBackgroundJobResultDto? Result { get; init; }
    /// <summary>Collection of output lines that program has provided during its execution.</summary>
    public required IReadOnlyList<IntegrationBackgroundJobLogEntryDto> OutputLines { get; init; }
}
