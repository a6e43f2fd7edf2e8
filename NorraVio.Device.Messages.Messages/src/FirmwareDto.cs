/*
 * Positional record carrying a firmware version and a date, both kept as plain strings.
 */
namespace NorraVio.Device.Messages.Messages;

public record FirmwareDto(string Version,string Date);
