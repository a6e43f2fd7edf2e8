using NorraVio.Device.Messages.Other;

namespace NorraVio.Device.Messages.Scripts.Commands;

// Server copies of the daemon's script commands: the daemon resolves each by its type name
// (NorraVio.Device.Commands, NorraVio.Scripts.Commands and NorraVio.Scripts.Work hold its own).

/// <summary>
/// Starts a script on a channel; the controller answers with the created work.
/// </summary>
public record StartScriptCommand(Guid ChannelId, ScriptWorkConfiguration Configuration) : IControllerRequest;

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

public record ScriptWorkConfigurationStartTemperature(double StartTemperature, double WaitInMinutes);

public record AbortScriptCommand(ScriptExecutionId ScriptExecutionId) : IControllerRequest;

public record StopScriptCommand(ScriptExecutionId ScriptExecutionId) : IControllerRequest;

/// <summary>
/// Runs Lua inside a running script execution (Pause(), Resume(), or any line).
/// </summary>
public record ExecuteLuaDuringScriptExecutionCommand(ScriptExecutionId ScriptExecutionId, string Script) : IControllerRequest;

/// <summary>
/// Replaces the Lua of a running script execution.
/// </summary>
public record UpdateScriptCommand(ScriptExecutionId ScriptExecutionId, string Script) : IControllerRequest;

/// <summary>
/// Runs Lua on the given channels outside a script execution.
/// </summary>
public record ExecuteLuaCommand(Guid[] ChannelIds, string Script) : IControllerRequest;

/// <summary>
/// Lets the controller delete an output file the server holds, up to UntilLineNumber or whole when null.
/// </summary>
public record MarkScriptDataAsTransferredToServer(ScriptExecutionId ScriptExecutionId, string FileName, long? UntilLineNumber) : IControllerRequest;
