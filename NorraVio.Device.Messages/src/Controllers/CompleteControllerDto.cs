/*
 * Bundles a controller's full snapshot into one message: required temperature controllers and
 * channels, plus optional embedded computer and server details.
 */
using NorraVio.Device.Messages.Other;

namespace NorraVio.Device.Messages.Controllers;

public class CompleteControllerDto : IDto
{
    public EmbeddedComputerDto? EmbeddedComputer { get; set; }
    public required TemperatureControllerDto[] TemperatureControllers { get; set; }
    public required ChannelDto[] Channels { get; set; }
    public ServerDto? Server { get; set; }

    public TesterType TesterType { get; set; }
}
