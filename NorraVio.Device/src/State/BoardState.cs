/*
 * Immutable record identifying a device board by its type, version, id and serial number.
 */
using System;
using NorraVio.Board.Enums;

namespace NorraVio.Device.State
{
    public record BoardState(BoardTypeEnum Type, string Version, string Id, string SerialNumber);
}
