/*
 * Summarises one script execution attempt: the id and attempt number must be set when the value is
 * created, while the timestamps, parameter, exports and end type stay null until assigned.
 */
using NorraVio.Core.Observers;

namespace NorraVio.Scripts.Messages;

public record struct ScriptExecutionOverviewDto : IDto {
	public required Guid ScriptExecutionId { get; set; }
	public required int ScriptExecutionAttempt { get; set; }
	public DateTimeOffset? StartedOn { get; set; }
	public DateTimeOffset? PausedOn { get; set; }
	public DateTimeOffset? EndedOn { get; set; }
	public ScriptExecutionParameterDto? Parameter { get; set; }
	public ExportDto[]? Exports { get; set; }
	public ScriptExecutionEndTypeDto? ScriptExecutionEndType { get; set; }
}

/// <summary>
/// No values are given, so they number from zero in order: Finished 0, Stopped 1, Aborted 2.
/// </summary>
public enum ScriptExecutionEndTypeDto {
	Finished,
	Stopped,
	Aborted,
}
