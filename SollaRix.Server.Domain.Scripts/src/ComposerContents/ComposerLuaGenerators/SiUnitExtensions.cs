/*
 * Converts milli and micro values to base SI units and writes numbers as Lua literals in the
 * invariant culture, so the decimal separator is always a dot.
 */
using System.Globalization;

namespace SollaRix.Server.Domain.Scripts.ComposerContents.ComposerLuaGenerators;

public static class SiUnitExtensions
{
    public static double FromMilliToSi(this double millis) => millis / 1000d;
    public static double FromMicroToSi(this double micro) => micro / 1000000;

    /// <summary>
    /// The format keeps at least one integer digit, drops trailing zeros and rounds past nine
    /// decimals, so 0.25 gives "0.25" and 1e-10 gives "0".
    /// </summary>
    public static string ToLuaNumberString(this double value) => value.ToString("#0.#########", CultureInfo.InvariantCulture);
    public static string ToLuaNumberString(this int value) => value.ToString("#0.#########", CultureInfo.InvariantCulture);
}
