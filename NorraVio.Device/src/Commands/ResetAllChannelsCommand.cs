/*
 * Marker record with no data, so every instance compares equal to every other.
 */
namespace NorraVio.Device.Commands;

public record ResetAllChannelsCommand;
