namespace NorraVio.Device.Messages.Messages;

/// <summary>
/// The temperature a channel's controller reports now; a null set point means none is set.
/// </summary>
public class TemperatureControllerInChannelCurrentDto
{
	public double CurrentTemperature { get; set; }
	public double? SetPointTemperature { get; set; }
}
