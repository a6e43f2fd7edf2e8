namespace NorraVio.Device.Messages.Controllers;

/// <summary>
/// Represents a firmware version/date pair for controller firmware versions.
/// </summary>
public record FirmwareDto(string Version, string Date);
