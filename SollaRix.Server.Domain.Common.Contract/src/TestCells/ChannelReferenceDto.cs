/*
 * Describes one channel with its controller, board and linked temperature controller, all required
 * at creation.
 */
using SollaRix.Server.Domain.Common.Contract.Controllers;

namespace SollaRix.Server.Domain.Common.Contract.TestCells;

public record ChannelReferenceDto
{
    /// <summary>
    /// Unlike the other members, this one can still be changed after initialization.
    /// </summary>
    public required TesterTypeDto ControllerType { get; set; }

    public required Guid ControllerId { get; init; }

    public required string ControllerName { get; init; }

    public required Guid ChannelId { get; init; }

    public required string ChannelName { get; init; }

    public required string ChannelBoardId { get; init; }

    public required string ChannelBoardSerialNumber { get; init; }

    /// <summary>
    /// Required, so every channel reference names a temperature controller.
    /// </summary>
    public required TemperatureControllerInChannelReferenceDto TemperatureController { get; init; }
}
