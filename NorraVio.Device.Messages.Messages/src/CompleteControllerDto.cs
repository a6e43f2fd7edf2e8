using NorraVio.Core.Observers;

namespace NorraVio.Device.Messages.Messages;

/// <summary>
/// The whole state of the controller, as sent to servers and shown by the UI.
/// </summary>
public class CompleteControllerDto : IDto
{
	public EmbeddedComputerDto? EmbeddedComputer { get; set; }
	public required TemperatureControllerDto[] TemperatureControllers { get; set; }
	public required ChannelDto[] Channels { get; set; }
	public ServerDto[] Servers { get; set; } = [];
	public TesterTypeDto TesterType { get; set; }
}
