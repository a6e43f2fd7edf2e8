using System.Text.RegularExpressions;

namespace SollaRix.Server.Utils.Server.Extensions;

public static class PatTesterNameExtensions
{
    private static readonly Regex SpExp = new("^(.*?)-(\\d+)$");

    /// <summary>
    /// Pads the digits after the last dash to six: "A-1-23" becomes "A-1-000023". Longer numbers,
    /// and names without the pattern, come back unchanged.
    /// </summary>
    public static string ToProperTesterSerialNumber(this string name)
    {
        var match = SpExp.Match(name);

        if (!match.Success)
        {
            return name; // If the format does not match, return the original name
        }

        var prefix = match.Groups[1].Value; // The part before the dash
        var numberStr = match.Groups[2].Value; // The part after the dash
        var leadNumber = numberStr.PadLeft(6, '0');

        return prefix + "-" + leadNumber; // Combine the prefix with the padded number
    }
}
