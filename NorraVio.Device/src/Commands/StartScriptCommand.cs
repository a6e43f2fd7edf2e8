/*
 * Starts scripted work on one channel from its configuration, as a request typed for
 * CreateWorkResult.
 */
using NorraVio.Core.Actors;
using NorraVio.Scripts.Work;
using NorraVio.Worker.Work.Base;
using System.Text.Json.Serialization;

namespace NorraVio.Device.Commands;

public record StartScriptCommand(Guid ChannelId, ScriptWorkConfiguration Configuration) : IControllerRequestFor<CreateWorkResult>
{
    [JsonIgnore]
    public string? NetworkConnectionId { get; set; }
}
