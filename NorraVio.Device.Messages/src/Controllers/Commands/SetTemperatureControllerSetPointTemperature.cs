namespace NorraVio.Device.Messages.Controllers.Commands;

using NorraVio.Device.Messages.Other;

/// <summary>
/// Represents a request to set the set-point temperature associated to a temperature controller.
/// </summary>
/// <param name="TemperatureControllerId">The identifier of the temperature controller.</param>
/// <param name="SetPointTemperature">The set-point temperature in reference to the vacuum chamber gauge.</param>
/// <param name="MaximumSlope">The maximum slope of the temperature response (in degree centigrade per minute).</param>
public record SetTemperatureControllerSetPointTemperature(Guid TemperatureControllerId, double SetPointTemperature, double? MaximumSlope) : IControllerRequest;
