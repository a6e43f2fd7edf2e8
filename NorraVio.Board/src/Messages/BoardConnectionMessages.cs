using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages;

/// <summary>
/// A board was found on USB: the controller creates and starts its connection.
/// </summary>
public sealed record BoardConnectionDetectedMessage(ChannelTag ChannelTag);

/// <summary>
/// A USB device went away; every board connection on that device path is removed.
/// </summary>
public sealed record BoardConnectionRemovedMessage
{
    public required string DevPath { get; init; }
}

/// <summary>
/// The board collection dropped the connection of this channel.
/// </summary>
public sealed record BoardRemovedFromCollection(ChannelTag ChannelTag);

/// <summary>
/// A temperature controller reported its current temperature.
/// </summary>
public sealed record TemperatureControllerUpdatedMessage(Guid Id, string Description, double Temperature);
