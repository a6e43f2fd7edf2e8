/*
 * Sends a Lua script to a running script execution, chosen by its id rather than by channel.
 */
using NorraVio.Core.Actors;
using NorraVio.Core.Message;
using System.Text.Json.Serialization;

namespace NorraVio.Device.Commands;

public record ExecuteLuaDuringScriptExecutionCommand(ScriptExecutionId ScriptExecutionId, string Script) : IControllerRequest
{
    [JsonIgnore]
    public string? NetworkConnectionId { get; set; }
}
