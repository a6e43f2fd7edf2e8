using NorraVio.Device.Messages.Other;

namespace NorraVio.Device.Messages.Controllers;

/// <summary>
/// Represents a temperature change notification for an external temperature controller.
/// </summary>
public sealed record TemperatureControllerChangedDto : IDto
{
    /// <summary>
    /// Required, so any object initializer must set this id or compilation fails.
    /// </summary>
    public required Guid TemperatureControllerId { get; set; }
    public double Temperature { get; set; }
}
