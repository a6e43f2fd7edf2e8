/*
 * Holds a BIOS name and version as an immutable record with value equality.
 */
namespace NorraVio.Device.Messages.Messages;

public record BiosDto(string Name, string Version);
