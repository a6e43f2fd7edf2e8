/*
 * Experiment, cell group and script, each given by id and name.
 */
namespace NorraVio.Scripts.State;

public record ScriptExecutionParameter(
    Guid ExperimentId,
    string ExperimentName,
    Guid CellGroupId,
    string CellGroupName,
    Guid ScriptId,
    string ScriptName
);
