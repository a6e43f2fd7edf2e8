using NorraVio.Core.Actors;
using System.Text.Json.Serialization;

namespace NorraVio.Device.Commands;

/// <summary>
/// The server tells the state of a temperature controller; the channels bound to it pass it on to
/// their running work. Slope is in degrees per minute.
/// </summary>
public record UpdateTemperatureControllerStateForChannelTemperature(Guid TemperatureControllerId, double? SetPointTemperature,
    double CurrentTemperature, double? Slope) : IControllerRequestFor<bool>
{
    [JsonIgnore]
    public string? NetworkConnectionId { get; set; }
}
