using System.Globalization;

namespace NorraVio.Core.Extensions;

public static class StringExtensions
{
    /// <summary>
    /// Cuts the text to at most max characters, e.g. for log lines; shorter text is returned as is.
    /// </summary>
    public static string SubstringToMax(this string text, int max)
    {
        return text.Length <= max ? text : text[..max];
    }

    /// <summary>
    /// Removes one trailing occurrence of suffix: "HardwareInfoMessage" with "Message" gives
    /// "HardwareInfo".
    /// </summary>
    public static string TrimEnd(this string text, string suffix)
    {
        return text.EndsWith(suffix, StringComparison.Ordinal) ? text[..^suffix.Length] : text;
    }

    /// <summary>
    /// Makes a name usable as a file name: characters a file name cannot hold and blanks become
    /// '_', so "Channel 10" gives "Channel_10".
    /// </summary>
    public static string ToSimpleFileName(this string text)
    {
        var invalid = Path.GetInvalidFileNameChars();
        return new string(text.Select(c => invalid.Contains(c) || char.IsWhiteSpace(c) ? '_' : c).ToArray());
    }

    /// <summary>
    /// Splits a Lua script into parts that each end after a line starting with the keyword "end",
    /// so no statement block is cut in two when the parts are sent one by one. The parts joined
    /// give the script again.
    /// </summary>
    public static IEnumerable<string> SplitLuaByEnd(this string script)
    {
        var part = new System.Text.StringBuilder();
        foreach (var line in script.Split('\n'))
        {
            if (part.Length > 0)
            {
                part.Append('\n');
            }

            part.Append(line);
            var trimmed = line.Trim();
            if (trimmed == "end" || (trimmed.StartsWith("end", StringComparison.Ordinal) && !char.IsLetterOrDigit(trimmed[3]) && trimmed[3] != '_'))
            {
                part.Append('\n');
                yield return part.ToString();
                part.Clear();
            }
        }

        if (part.Length > 0)
        {
            yield return part.ToString();
        }
    }

    public static bool IsNullOrWhiteSpace(this string? text) => string.IsNullOrWhiteSpace(text);

    /// <summary>
    /// True when the text holds every one of the parts, in any order and ignoring case.
    /// </summary>
    public static bool ContainsAllStrings(this string? text, string[] parts)
    {
        return parts.All(part => text?.Contains(part, StringComparison.OrdinalIgnoreCase) == true);
    }

    /// <summary>
    /// Reads an invariant-culture number ("12.5"); text that is no number gives null.
    /// </summary>
    public static double? ToDouble(this string? input) => double.TryParse(input, CultureInfo.InvariantCulture, out var i) ? i : null;

    public static double ToDoubleWithDefault(this string input, double defaultValue = 0) => double.TryParse(input, CultureInfo.InvariantCulture, out var i) ? i : defaultValue;
}
