/*
 * Names the firmware update steps and the kinds of board hardware.
 */
namespace NorraVio.Board.Enums;

public enum UpdateOperationType
{
    Init,
    Erase,
    Write
}

public enum BoardTypeEnum
{
    NoHardware,
    Mainboard,
    ChannelBoard,
    TempController,
    X8Board,
    Simulated
}
