/*
 * Turns a row's T column into a Unix timestamp string in seconds with milliseconds and attaches it
 * to the row, first for "log.txt" and last otherwise. Without a T column or a parseable T, the
 * current time is used. Negative and positive T values get separate anchors in the runner state:
 * the first such message sets anchor = now − T, and later ones yield anchor + T, so the spacing
 * between T values is kept.
 */
using System.Globalization;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.Domain.Scripts.LuaScripts.Simulators;

public static class TimestampHelper
{
    public static string[] AddUnixTimestampToValues(string[] values, OutputBuffer buffer,
                                                    string fileName, LuaFirmwareScriptRunnerState state)
    {
        // The current time is what is passed on as createdOn.
        var now = DateTimeOffset.UtcNow;
        var unixTimestamp = CalculateUnixTimestamp(values, buffer, now, state);

        return fileName == "log.txt" 
            ? [unixTimestamp, ..values] 
            : [..values, unixTimestamp];
    }

    public static string CalculateUnixTimestamp(string[] values, OutputBuffer buffer,
                                                DateTimeOffset createdOn, LuaFirmwareScriptRunnerState state)
    {
        if (!buffer.IndexOfT.HasValue)
        {
            return FormatUnixTimestamp(createdOn);
        }

        var tValue = ParseDoubleValue(values[buffer.IndexOfT.Value]);
        if (!tValue.HasValue)
        {
            return FormatUnixTimestamp(createdOn);
        }

        return tValue.Value < 0
            ? CalculateNegativeTimestamp(tValue.Value, createdOn, state)
            : CalculatePositiveTimestamp(tValue.Value, buffer, createdOn, state);
    }

    public static double? ParseDoubleValue(string value)
    {
        return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) 
            ? result 
            : null;
    }

    public static string CalculateNegativeTimestamp(double tValue, DateTimeOffset createdOn, LuaFirmwareScriptRunnerState state)
    {
        // With T = -5 at now 100 the anchor is 105 and the result 100; a later T = -3 gives 102.
        state.FirstNegativeTimeMessageOn ??= createdOn.AddSeconds(-tValue);
        return FormatUnixTimestamp(state.FirstNegativeTimeMessageOn.Value.AddSeconds(tValue));
    }

    public static string CalculatePositiveTimestamp(double tValue, OutputBuffer buffer,
                                                    DateTimeOffset createdOn, LuaFirmwareScriptRunnerState state)
    {
        // T going backwards re-anchors: with LastT 10 and T 2 the anchor becomes now − 2, so the
        // result is now; a null LastT never compares greater.
        if (buffer.LastT > tValue)
        {
            state.FirstPositiveTimeMessageOn = createdOn.AddSeconds(-tValue);
        }

        state.FirstPositiveTimeMessageOn ??= createdOn.AddSeconds(-tValue);
        var timestamp = state.FirstPositiveTimeMessageOn.Value.AddSeconds(tValue)
                             .ToUnixTimeSecondsWithMilliseconds();

        buffer.LastT = tValue;
        // Records how far the T-based time runs ahead of the clock at this call.
        buffer.LastDiffT = timestamp - createdOn.ToUnixTimeSecondsWithMilliseconds();
        return timestamp.ToString(CultureInfo.InvariantCulture);
    }

    public static string FormatUnixTimestamp(DateTimeOffset timestamp)
    {
        return timestamp.ToUnixTimeSecondsWithMilliseconds().ToString(CultureInfo.InvariantCulture);
    }
}
