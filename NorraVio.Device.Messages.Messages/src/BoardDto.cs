namespace NorraVio.Device.Messages.Messages;

/// <summary>
/// The board behind a channel; Type is the board type's name.
/// </summary>
public record BoardDto(string Type, string Version, string Id, string SerialNumber);
