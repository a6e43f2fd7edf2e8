/*
 * Board message reporting an EEPROM write, whose String text must be given at creation.
 */
using NorraVio.Hardware.HardwareCommunications;
using System;

namespace NorraVio.Board.Messages;

public sealed record EepromWrittenMessage : IBoardMessage
{
    public required string String { get; init; }
    public ChannelTag ChannelTag { get; set; }
}
