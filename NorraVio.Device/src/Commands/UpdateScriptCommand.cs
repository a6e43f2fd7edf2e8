using NorraVio.Core.Actors;
using NorraVio.Core.Message;
using System.Text.Json.Serialization;

namespace NorraVio.Device.Commands;

/// <summary>
/// Replaces the Lua script of a queued or running execution.
/// </summary>
public record UpdateScriptCommand(ScriptExecutionId ScriptExecutionId, string Script) : IControllerRequest
{
    [JsonIgnore]
    public string? NetworkConnectionId { get; set; }
}
