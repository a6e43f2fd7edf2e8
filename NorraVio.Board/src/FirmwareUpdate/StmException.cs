/*
 * Exception carrying only a message, passed straight to the base Exception.
 */
namespace NorraVio.Board.FirmwareUpdate;

public class StmException(string message) : Exception(message)
{
}
