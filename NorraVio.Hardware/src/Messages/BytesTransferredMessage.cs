/*
 * Reports how many bytes moved over the channel with this Guid, in one direction.
 */
namespace NorraVio.Hardware.Messages;
public sealed record BytesTransferredMessage(Guid ChannelId, long BytesTransferred, DirectionType Type) : IHardwareMessage;
