using NorraVio.Core.Signaling;
using NorraVio.Hardware.HardwareCommunications;
using NorraVio.Hardware.Parsing;

namespace NorraVio.Board.Messages;

/// <summary>
/// Only the type marks that the upload arrived; it carries no script content.
/// </summary>
public class ScriptReceivedMessage : IBoardMessage
{
    public string Time { get; set; }
    public string MsgCount { get; set; }
    public ChannelTag ChannelTag { get; set; }
}
