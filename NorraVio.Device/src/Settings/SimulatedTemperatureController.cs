/*
 * Names a simulated temperature controller, with optional fixed channel names that may be null.
 */
namespace NorraVio.Device.Settings;

public record SimulatedTemperatureController
{
    public required string TemperatureControllerName { get; set; }
    public string[]? FixedChannelNames { get; set; }
}
