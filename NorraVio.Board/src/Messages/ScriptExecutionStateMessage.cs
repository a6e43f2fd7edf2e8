/*
 * Board message reporting a script's execution state and error state as free-form strings, for one
 * channel.
 */
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages;

public class ScriptExecutionStateMessage : IBoardMessage

{
    public string Time { get; set; }
    public string MsgCount { get; set; }
    public string ExecutionState { get; set; }
    public string ErrorState { get; set; }
    public ChannelTag ChannelTag { get; set; }
}
