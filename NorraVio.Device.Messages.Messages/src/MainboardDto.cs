/*
 * Holds a mainboard name and manufacturer as an immutable record with value equality.
 */
namespace NorraVio.Device.Messages.Messages;

public record MainboardDto(string Name, string Manufacturer);
