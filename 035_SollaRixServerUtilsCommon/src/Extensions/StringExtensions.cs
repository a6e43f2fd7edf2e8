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

    public static string[] ToStringArray<T>(this IEnumerable<T>? source) => source?.Select(i => i?.ToString() ?? string.Empty).ToArray() ?? [];
}
