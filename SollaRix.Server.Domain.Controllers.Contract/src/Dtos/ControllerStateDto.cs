/*
 * Bundles embedded computer, temperature controllers, channels, server and tester type into one
 * settable record.
 */
namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

using Common.Contract.Controllers;

public record ControllerStateDto
{
    public EmbeddedComputerDto EmbeddedComputer { get; set; }

    /// <summary>
    /// Starts null, and record equality compares arrays by reference.
    /// </summary>
    public TemperatureControllerInControllerDto[] TemperatureControllers { get; set; }

    public ChannelDto[] Channels { get; set; }

    public ServerDto Server { get; set; }

    public TesterTypeDto TesterType { get; set; }
}
