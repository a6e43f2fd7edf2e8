/*
 * Carries no payload; its interface types the expected reply as a ScriptExecutionOverviewDto.
 */
using System.Text.Json.Serialization;
using NorraVio.Core.Actors;
using NorraVio.Scripts.Messages;

namespace NorraVio.Scripts.Commands;

public record ControllerRequestScriptState() : IControllerRequestFor<ScriptExecutionOverviewDto>
{
    /// <summary>
    /// Left out of JSON, so it must be assigned separately.
    /// </summary>
    [JsonIgnore]
    public string NetworkConnectionId { get; set; }
}
