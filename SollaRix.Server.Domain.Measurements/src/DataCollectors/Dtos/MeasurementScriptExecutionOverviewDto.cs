
/*
 * Summarises one attempt of a measurement script execution: its id, timestamps, parameters,
 * exports and optional end type.
 */
namespace SollaRix.Server.Domain.Measurements.DataCollectors.Dtos;

public record struct MeasurementScriptExecutionOverviewDto
{
    public required Guid ScriptExecutionId { get; set; }

    public required int ScriptExecutionAttempt { get; set; }

    public DateTimeOffset CreatedOn { get; set; }

    public DateTimeOffset? StartedOn { get; set; }

    public DateTimeOffset? PausedOn { get; set; }

    public DateTimeOffset? EndedOn { get; set; }

    public MeasurementScriptExecutionParameterDto Parameter { get; set; }

    /// <summary>
    /// This member is not required, so a default instance leaves it null rather than empty.
    /// </summary>
    public DataCollectorScriptExecutionOutputDto[] Exports { get; set; }

    public MeasurementScriptExecutionEndTypeDto? ScriptExecutionEndType { get; set; }
}
