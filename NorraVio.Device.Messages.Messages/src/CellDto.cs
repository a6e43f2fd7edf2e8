namespace NorraVio.Device.Messages.Messages;

/// <summary>
/// The cell in a channel's slot; variant and type come from the cell's EEPROM and are null when it
/// has none. The names are those the server reads.
/// </summary>
public record CellDto(bool HasPatButton, string? CellTag, int? CellVariant, int? CellType);
