/*
 * Helpers that read cell data from a cell info message: its EEPROM content, insertion flag and
 * tag.
 */
using System.Diagnostics.CodeAnalysis;
using NorraVio.Board.Messages;
using NorraVio.Core.Serialization;

namespace NorraVio.Board.Extensions;

public static class MessageExtensions
{
    public static EepromContent? ToEepromContent(this CellInfoMessage message)
    {
        if (string.IsNullOrWhiteSpace(message?.EepromContent))
            return null;

        // Single quotes become double quotes before deserializing. Null or blank content returns
        // null.
        return message.EepromContent.Replace("'", "\"").Deserialize<EepromContent>();
    }

    public static bool IsCellInserted(this CellInfoMessage message)
    {
        // Only exactly 1 counts as inserted.
        return message.CellInserted == 1;
    }

    public static string? GetCellTag(this CellInfoMessage message)
    {
        // Null when there is no EEPROM content.
        return message.ToEepromContent()?.Id;
    }
}
