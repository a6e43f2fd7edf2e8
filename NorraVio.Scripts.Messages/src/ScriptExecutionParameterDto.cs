/*
 * Positional record carrying experiment, cell group and script ids with their names; it compares
 * by value.
 */
namespace NorraVio.Scripts.Messages;

public record ScriptExecutionParameterDto(
	Guid ExperimentId,
	string ExperimentName,
	Guid CellGroupId,
	string CellGroupName,
	Guid ScriptId,
	string ScriptName
);
