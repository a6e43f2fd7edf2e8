/*
 * Maps different spellings of a unit name to one symbol form, such as "Ohms" to the ohm sign or
 * the "u" prefix to the micro form, and returns unknown names unchanged.
 */
using System.Collections.Frozen;

namespace SollaRix.Server.Domain.Measurements.Contract.Units;

public static class UnitNormalizer
{
    public static string ToNormalizeUnitName(this string unitName)
    {
        // The input itself is the fallback value, so an unmapped name such as "V" is returned as
        // given.
        return UnitSymbolMappings.GetValueOrDefault(unitName, unitName);
    }

    /// <summary>
    /// Lookups ignore case, so "OHMS" also maps to the ohm sign. The entries are set through the
    /// indexer, so a key that repeats under case-insensitive comparison silently replaces the
    /// earlier entry.
    /// </summary>
    private static FrozenDictionary<string, string> UnitSymbolMappings { get; } =
        new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["Ohm"] = "Ω",
            ["Ohms"] = "Ω",
            ["Ω"] = "Ω",
            ["uF"] = "μF",
            ["µF"] = "μF",
            ["um"] = "μm",
            ["µm"] = "μm",

            ["uA"] = "μA",
            ["uV"] = "μV",

            ["uAh"] = "μAh",
            ["uAs"] = "μAs"
        }.ToFrozenDictionary(StringComparer.OrdinalIgnoreCase);
}
