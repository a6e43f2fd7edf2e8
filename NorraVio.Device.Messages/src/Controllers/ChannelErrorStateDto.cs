namespace NorraVio.Device.Messages.Controllers;

/// <summary>
/// Information about the state of a channel error.
/// </summary>
public record ChannelErrorStateDto(SeverityEnumDto SeverityEnum, string Message);
