/*
 * Carries what is needed to queue one script execution on a channel: ids and names of experiment,
 * cell group and script, the Lua source and starting variables.
 */
namespace SollaRix.Server.Domain.Controller.Runtime;

public record QueueScriptData
{
    public required Guid                       ChannelId                { get; init; }
    public required Guid                       ScriptExecutionId        { get; init; }
    public required Guid                       ExperimentId             { get; init; }
    public required string                     ExperimentName           { get; init; }
    public required Guid                       CellGroupId              { get; init; }
    public required string                     CellGroupName            { get; init; }
    public required Guid                       ScriptId                 { get; init; }
    public required string                     ScriptName               { get; init; }
    public required string                     LuaCode                  { get; init; }
    /// <summary>
    /// Optional, and settable after creation, unlike the required init-only fields above.
    /// </summary>
    public         TemperatureControllerForScript? TemperatureController { get; set; }
    public required Dictionary<string, string> InitialVariables        { get; init; }
    /// <summary>
    /// Starts at zero and, being settable, can change while the init-only fields stay fixed.
    /// </summary>
    public int ScriptExecutionAttempt { get; set; }
}
