namespace NorraVio.Device.Messages.Messages;

/// <summary>
/// The error or warning a channel reports until it is confirmed.
/// </summary>
public record ChannelErrorStateDto(SeverityEnumDto SeverityEnum, string Message);
