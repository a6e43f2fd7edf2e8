/*
 * Converts numbers to seconds-based TimeSpans and parses strings into doubles, integers, longs,
 * DateTimeOffsets and Guids. Each string parser uses TryParse, so unparsable or null text yields a
 * default value or null instead of an exception.
 */
using System;
using System.Globalization;

namespace SollaRix.Server.Utils.Common.Extensions;

public static class ParsingExtensions
{
    public static TimeSpan ToTimeSpanFromSeconds(this double input) => TimeSpan.FromSeconds(input);

    public static TimeSpan ToTimeSpanFromSeconds(this int input) => TimeSpan.FromSeconds((double) input);

    /// <summary>
    /// Invariant culture makes '.' the decimal separator whatever the server's locale, so "1.5"
    /// yields 1.5; unparsable text returns defaultValue.
    /// </summary>
    public static double ToDoubleWithDefault(this string input, double defaultValue = 0) => double.TryParse(input, CultureInfo.InvariantCulture, out double i) ? i : defaultValue;

    public static double? ToDoubleOrNull(this string input) => double.TryParse(input, CultureInfo.InvariantCulture, out double i) ? i : new double?();

    public static int? ToIntegerOrNull(this string input) => int.TryParse(input, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : new int?();

    /// <summary>
    /// This parser alone passes no culture, so it uses the current culture and the accepted date
    /// formats follow the server's locale.
    /// </summary>
    public static DateTimeOffset? ToDateTimeOffsetOrNull(this string input) => DateTimeOffset.TryParse(input, out DateTimeOffset i) ? i : new DateTimeOffset?();

    public static long ToLongWithDefault(this string input, long defaultValue = 0) => long.TryParse(input, NumberStyles.Integer, CultureInfo.InvariantCulture, out long i) ? i : defaultValue;

    public static int ToIntWithDefault(this string input, int defaultValue = 0) => int.TryParse(input, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;

    public static Guid ToGuidWithDefault(this object input, Guid defaultValue)
    {
        // A Guid is returned as is and a string only if it parses; any other object, including
        // null, falls to defaultValue.
        switch (input)
        {
            case Guid guid:
                return guid;
            case string s when Guid.TryParse(s, CultureInfo.InvariantCulture, out Guid i):
                return i;
            default:
                return defaultValue;
        }
    }

    public static Guid? ToGuidOrNull(this string input) => Guid.TryParse(input, CultureInfo.InvariantCulture, out Guid i) ? i : new Guid?();

}
