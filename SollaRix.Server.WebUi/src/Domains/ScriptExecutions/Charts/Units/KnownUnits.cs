namespace SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts.Units;

/// <summary>
/// The display formats an axis can switch between for the unit of its data: the unit's family
/// (V/mV/µV, A/mA/µA, Ah/mAh, W/mW, Ω/mΩ) or, for time spans, s/min/h/d.
/// </summary>
public static class KnownUnits
{
    public record UnitFormat(string Name);

    private static readonly string[][] Families =
    [
        ["V", "mV", "µV"],
        ["A", "mA", "µA"],
        ["Ah", "mAh"],
        ["W", "mW"],
        ["Ω", "mΩ"],
    ];

    private static readonly string[] TimeSpanFormats = ["s", "min", "h", "d"];

    /// <summary>
    /// Null when no other format is known for the unit.
    /// </summary>
    public static UnitFormat[]? GetUnitFormats(string? dataType, string? unit)
    {
        if (string.Equals(dataType, "timespan", StringComparison.OrdinalIgnoreCase))
        {
            return TimeSpanFormats.Select(f => new UnitFormat(f)).ToArray();
        }

        var family = Families.FirstOrDefault(f => f.Contains(unit));
        return family?.Select(f => new UnitFormat(f)).ToArray();
    }
}
