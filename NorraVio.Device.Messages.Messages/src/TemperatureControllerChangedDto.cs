using NorraVio.Core.Observers;

namespace NorraVio.Device.Messages.Messages;

/// <summary>
/// Sent when a temperature controller reports a new temperature.
/// </summary>
public sealed record TemperatureControllerChangedDto : IDto
{
	public required Guid TemperatureControllerId { get; set; }
	public double Temperature { get; set; }
}
