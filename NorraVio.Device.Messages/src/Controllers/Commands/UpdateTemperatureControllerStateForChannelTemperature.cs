namespace NorraVio.Device.Messages.Controllers.Commands;

using NorraVio.Device.Messages.Other;

/// <summary>
/// Represents a request to update the state of the managed temperature controller based on the temperature of the associated channel.
/// </summary>
/// <param name="TemperatureControllerId">The identifier of the temperature controller.</param>
/// <param name="SetPointTemperature">The set-point temperature in reference to the vacuum chamber gauge.</param>
/// <param name="CurrentTemperature">The current temperature of the channel.</param>
/// <param name="Slope">The temperature 'slope', expressed in degree temperature per minute.</param>
public record UpdateTemperatureControllerStateForChannelTemperature(Guid TemperatureControllerId, double? SetPointTemperature, double CurrentTemperature, double? Slope) : IControllerRequestFor<bool>;
