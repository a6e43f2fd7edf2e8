/*
 * Sets a temperature controller's set point, with an optional nullable maximum slope, as a
 * bool-typed request.
 */
using NorraVio.Core.Actors;
using System.Text.Json.Serialization;

namespace NorraVio.Device.Commands;

public record SetTemperatureControllerSetPointTemperature(Guid TemperatureControllerId, double SetPointTemperature, double? MaximumSlope) : IControllerRequestFor<bool>
{
    [JsonIgnore]
    public string? NetworkConnectionId { get; set; }
}
