using System.Text;
using System.Text.RegularExpressions;

namespace SollaRix.Server.Utils.Common.Extensions;

public static class StringExtensions
{
    public static bool IsNullOrWhiteSpace(this string? text) => string.IsNullOrWhiteSpace(text);

    public static bool IsNullOrEmpty(this string? text) => string.IsNullOrEmpty(text);

    /// <summary>
    /// The text itself, or the alternative when the text is null, empty or white space.
    /// </summary>
    public static string? OrIfNullOrWhiteSpace(this string? text, string? alternative) => string.IsNullOrWhiteSpace(text) ? alternative : text;

    /// <inheritdoc cref="OrIfNullOrWhiteSpace"/>
    public static string? OrIfWhiteSpace(this string? text, string? alternative) => OrIfNullOrWhiteSpace(text, alternative);

    public static string JoinBy(this IEnumerable<string?> source, string groupSeparator) => string.Join(groupSeparator, source);

    public static string JoinByComma<T>(this IEnumerable<T> source) => string.Join(", ", source);

    public static string JoinArrayByComma<T>(this T[] source) => string.Join(", ", source);

    /// <summary>
    /// Puts the indentation in front of every line, e.g. "a\nb" with "  " gives "  a\n  b".
    /// </summary>
    public static string Indent(this string text, string indentation)
    {
        return string.Join("\n", text.Split('\n').Select(line => indentation + line));
    }

    /// <summary>
    /// Appends the addition separated by ", "; an empty text gives the addition alone.
    /// </summary>
    public static string AppendWithComma(this string? text, string addition)
    {
        return string.IsNullOrEmpty(text) ? addition : text + ", " + addition;
    }

    /// <summary>
    /// "CreateOrUpdateScript" gives "create-or-update-script"; runs of capitals stay together, e.g.
    /// "SSHRunner" gives "ssh-runner".
    /// </summary>
    public static string ToKebabCase(this string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;
        var kebab = Regex.Replace(text, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", "-");
        return kebab.Replace('_', '-').ToLowerInvariant();
    }

    /// <summary>
    /// "CreateOrUpdateScriptCommand" gives "Create or update script command".
    /// </summary>
    public static string ToHumanReadableQueryCommandName(this string name)
    {
        var words = name.ToKebabCase().Split('-', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return name;
        words[0] = char.ToUpperInvariant(words[0][0]) + words[0][1..];
        return string.Join(' ', words);
    }

    /// <summary>
    /// Replaces every character that is not allowed in a file name on Windows or Linux by "_".
    /// </summary>
    public static string SanitizeFileName(this string? fileName)
    {
        if (string.IsNullOrEmpty(fileName))
            return string.Empty;
        var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' }).ToHashSet();
        var sb = new StringBuilder(fileName.Length);
        foreach (var c in fileName)
            sb.Append(invalid.Contains(c) || char.IsControl(c) ? '_' : c);
        return sb.ToString();
    }

    public static string EncodeStringToBase64(this string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

    public static string DecodeBase64ToString(this string base64) => Encoding.UTF8.GetString(Convert.FromBase64String(base64));

    /// <summary>
    /// The name as a Lua identifier: every character other than a letter, digit or underscore becomes an underscore,
    /// and a leading digit gets an underscore before it.
    /// </summary>
    public static string ToLuaVariableName(this string name)
    {
        var text = new string(name.Select(c => char.IsAsciiLetterOrDigit(c) || c == '_' ? c : '_').ToArray());
        return text.Length == 0 || char.IsAsciiDigit(text[0]) ? "_" + text : text;
    }

    public static string[] ToStringArray<T>(this IEnumerable<T>? source) => source?.Select(i => i?.ToString() ?? string.Empty).ToArray() ?? [];

    /// <summary>
    /// The version the text names, or null when it is empty or no version.
    /// </summary>
    public static Version? ToVersionOrNull(this string? text) => Version.TryParse(text, out var version) ? version : null;

    /// <summary>
    /// The part after the last point, e.g. "Series[0].Name" gives "Name"; null when there is no point.
    /// </summary>
    public static string? ExtractLastPartByPoint(this string? text)
    {
        var index = text?.LastIndexOf('.') ?? -1;
        return index < 0 ? null : text![(index + 1)..];
    }

    /// <summary>
    /// Text longer than maxLength is cut at its first space when that comes within maxLength,
    /// otherwise at maxLength.
    /// </summary>
    public static string LimitLengthOrSubstringToFirstSpace(this string text, int maxLength)
    {
        if (text.Length <= maxLength)
            return text;
        var space = text.IndexOf(' ');
        return space > 0 && space <= maxLength ? text[..space] : text[..maxLength];
    }

    /// <summary>
    /// True when every word of the search text occurs in one of the fields, ignoring case; an empty
    /// search matches everything.
    /// </summary>
    public static bool SimpleSearch(this string?[] fields, string? searchText)
    {
        if (string.IsNullOrWhiteSpace(searchText))
            return true;
        return searchText.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .All(term => fields.Any(field => field?.Contains(term, StringComparison.OrdinalIgnoreCase) == true));
    }

    /// <summary>
    /// Search match: true when the filter occurs in the text, ignoring case; an empty filter
    /// matches any text, a null text matches nothing.
    /// </summary>
    public static bool Like(this string? text, string? filter)
    {
        if (string.IsNullOrWhiteSpace(filter))
            return true;
        return text?.Contains(filter.Trim(), StringComparison.OrdinalIgnoreCase) == true;
    }

    /// <summary>
    /// "CellTag" gives "cellTag", the JSON name of a property; empty text stays empty.
    /// </summary>
    public static string ToLowerFirstLetter(this string text)
        => string.IsNullOrEmpty(text) ? text : char.ToLowerInvariant(text[0]) + text[1..];

    /// <summary>
    /// The text cut to at most maxLength characters.
    /// </summary>
    public static string SubstringToMax(this string text, int maxLength)
        => text.Length <= maxLength ? text : text[..maxLength];

    /// <summary>
    /// The Lua line with the block comment that tells the controller not to log it.
    /// </summary>
    public static string PrependNoLogComment(this string command) => $"--[[nolog]] {command}";
}
