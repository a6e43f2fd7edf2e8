/*
 * Lists board connection commands, from firmware checked and connected through error, reset and
 * close.
 */
namespace NorraVio.Board.Commands;

public enum BoardConnectionCommand
{
    FirmwareChecked,
    Connected,
    UninitializedHardwareFound,
    DisconnectionSucceeded,
    Error,
    Close,
    Reset,
    NextOnResetted,
    NotFound
}
