/*
 * Asks the controller to abort one script execution. The connection id is set at runtime and kept
 * out of JSON.
 */
using NorraVio.Core.Actors;
using NorraVio.Core.Message;
using System.Text.Json.Serialization;

namespace NorraVio.Device.Commands;

public record AbortScriptCommand(ScriptExecutionId ScriptExecutionId) : IControllerRequest
{
    [JsonIgnore]
    public string? NetworkConnectionId { get; set; }
}
