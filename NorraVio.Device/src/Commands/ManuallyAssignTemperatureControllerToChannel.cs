/*
 * Binds a temperature controller, given by id and name, to one channel, as a request typed for
 * bool.
 */
using NorraVio.Core.Actors;
using System.Text.Json.Serialization;

namespace NorraVio.Device.Commands;

public record ManuallyAssignTemperatureControllerToChannel(System.Guid ChannelId, Guid TemperatureControllerId, string TemperatureControllerName) : IControllerRequestFor<bool>
{
    [JsonIgnore]
    public string? NetworkConnectionId { get; set; }
}
