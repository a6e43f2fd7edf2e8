/*
 * Record grouping a controller's runtime state: the embedded computer message, temperature
 * controller, channel and server data, and tester type.
 */
using NorraVio.Device.Messages.Controllers;

namespace SollaRix.Server.Domain.Controller.Runtime.States.Controller;

public record ControllerState
{
    public EmbeddedComputerMessage EmbeddedComputer { get; set; }

    /// <summary>
    /// Has no initializer, so it stays null until assigned.
    /// </summary>
    public TemperatureControllerDto[] TemperatureControllers { get; set; }

    public ChannelDto[] Channels { get; set; }

    public ServerDto Server { get; set; }

    public TesterType TesterType { get; set; }
}
