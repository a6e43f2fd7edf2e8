/*
 * Builds display names for a ChannelTag. Tags with TesterType "PCH1", and tags whose FTDI channel
 * and short serial match none of the sixteen table entries, get "SN-" plus the tester serial. All
 * other tags get a two-digit channel number.
 */
using System.Diagnostics.CodeAnalysis;
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Hardware.Extensions;

[ExcludeFromCodeCoverage]
public static class ChannelExtension
{
    /// <summary>
    /// String == is an ordinal, case-sensitive comparison, so only the exact text "PCH1" matches.
    /// </summary>
    public static bool IsXController(this ChannelTag connection)
    {
        return connection.TesterType == "PCH1";
    }

    /// <summary>
    /// Adds " MB" for main-board tags, so their names differ from the non-main-board name of the
    /// same serial.
    /// </summary>
    private static string GenerateChannelPostfix(this ChannelTag connection)
    {
        if (connection.IsMainBoard)
        {
            return " MB";
        }

        return string.Empty;
    }

    public static string GenerateChannelName(this ChannelTag connection)
    {
        if (IsXController(connection))
        {
            return $"SN-{connection.TesterSerialNumber}{GenerateChannelPostfix(connection)}"; //Type Serialnumber
        }

        // Example: channel "B" with short serial "2" gives "B-2", which maps to 11 and becomes
        // "Channel 11". "D-4" maps to 1, which the 00 format pads to "Channel 01".
        var channel = $"{connection.ChannelOnFtdi}-{connection.SerialNumberShort}" switch
        {
            "A-1" => 16,
            "A-2" => 15,
            "A-3" => 14,
            "A-4" => 13,
            "B-1" => 12,
            "B-2" => 11,
            "B-3" => 10,
            "B-4" => 9,
            "C-1" => 8,
            "C-2" => 7,
            "C-3" => 6,
            "C-4" => 5,
            "D-1" => 4,
            "D-2" => 3,
            "D-3" => 2,
            "D-4" => 1,
            _ => (int?)null,
        };

        return channel == null
            ? $"SN-{connection.TesterSerialNumber}{GenerateChannelPostfix(connection)}" //Type Serialnumber
            : $"Channel {channel:00}"; //Channel
    }
}
