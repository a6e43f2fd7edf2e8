/*
 * Describes one script run: the script text and execution id, the experiment, cell group and
 * script it belongs to, and an optional temperature controller with its start temperature and wait
 * time.
 */
using NorraVio.Core.Message;

namespace NorraVio.Scripts.Work;

public record ScriptWorkConfiguration(
    string Script,
    ScriptExecutionId ScriptExecutionId,
    Guid ExperimentId,
    string ExperimentName,
    Guid CellGroupId,
    string CellGroupName,
    Guid ScriptId,
    string ScriptName,
    Guid? TemperatureControllerId,
    string? TemperatureControllerName,
    ScriptWorkConfigurationStartTemperature? TemperatureControllerStartTemperature)
{
    public Dictionary<string, string> InputVariables { get; set; } = new();
}

public record ScriptWorkConfigurationStartTemperature(
    double StartTemperature,
    double WaitInMinutes);
