/*
 * Positional record holding the experiment, cell group and script, each as an id and a name.
 */
namespace SollaRix.Server.Domain.Measurements.DataCollectors.Dtos;

public record MeasurementScriptExecutionParameterDto(
    Guid ExperimentId,
    string ExperimentName,
    Guid CellGroupId,
    string CellGroupName,
    Guid ScriptId,
    string ScriptName);
