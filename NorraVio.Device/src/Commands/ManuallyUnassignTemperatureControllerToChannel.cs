/*
 * Removes a channel's temperature controller binding and carries only the channel id.
 */
using NorraVio.Core.Actors;
using System.Text.Json.Serialization;

namespace NorraVio.Device.Commands;

public record ManuallyUnassignTemperatureControllerToChannel(System.Guid ChannelId) : IControllerRequestFor<bool>
{
    [JsonIgnore]
    public string? NetworkConnectionId { get; set; }
}
