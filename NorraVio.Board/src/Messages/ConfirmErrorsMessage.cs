/*
 * Channel-tagged board message whose initializer must set Time and MsgCount, both kept as text.
 */
namespace NorraVio.Board.Messages;

using NorraVio.Hardware.HardwareCommunications;

public record ConfirmErrorsMessage : IBoardMessage
{
	public ChannelTag ChannelTag { get; set; }
	
	public required string Time { get; set; }

	public required string MsgCount { get; set; }
}
