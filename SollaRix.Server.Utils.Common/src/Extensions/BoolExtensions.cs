/*
 * Converts booleans to "Yes"/"No" text and parses loose boolean strings. ToBool falls back to
 * bool.Parse, which throws on unrecognised text, while ToBoolOrNull falls back to bool.TryParse
 * and returns null instead.
 */
namespace SollaRix.Server.Utils.Common.Extensions;

public static class BoolExtensions
{
    public static string ToHumanReadable(this bool value)
    {
        return value ? "Yes" : "No";
    }

    public static bool ToBool(this string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return false;

        // The match uses the trimmed, lower-cased text, so " ON " gives true, but text such as
        // "maybe" reaches bool.Parse and throws a FormatException.
        return value
            .Trim()
            .ToLowerInvariant() switch
        {
            "true" or "yes" or "on" or "1" or "y" => true,
            "false" or "no" or "off" or "0" or "n" => false,
            _ => bool.Parse(value)
        };
    }
    
    public static bool? ToBoolOrNull(this string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return null;

        return value
            .Trim()
            .ToLowerInvariant() switch
        {
            "true" or "yes" or "on" or "1" or "y" => true,
            "false" or "no" or "off" or "0" or "n" => false,
            _ => bool.TryParse(value, out var result) ? result : null
        };
    }
}
