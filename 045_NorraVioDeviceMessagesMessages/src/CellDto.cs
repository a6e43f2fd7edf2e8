namespace NorraVio.Device.Messages.Messages;

/// <summary>
/// The cell in a channel's slot; the numbers come from the cell's EEPROM and are null when it has
/// none.
/// </summary>
public record CellDto(bool IsPatButton, string? Tag, int? Variant, int? Type);
