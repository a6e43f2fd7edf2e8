/*
 * Picks chart line colors from a fixed palette. Each GetNextFreeColor overload counts how often
 * every line visual is already in use and passes that map to the core overload, which returns the
 * least-used of the palette's first eight entries. Three fixed colors at the palette's end serve
 * the E-named getters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Measurements.Contract.LineVisuals;

namespace SollaRix.Server.Domain.Measurements.Contract;

public class ChartLineColorConstants
{
    #region Fields

    public static readonly ChartSeriesColorDto Black = (ChartSeriesColorDto)"#181818";
    public static readonly ChartSeriesColorDto Red = (ChartSeriesColorDto)"#FF0000";
    public static readonly ChartSeriesColorDto Blue = (ChartSeriesColorDto)"#0000FF";

    /// <summary>
    /// Ties are broken by position, and the last three entries must stay Red, Blue and Black, since
    /// selection drops exactly three from the end.
    /// </summary>
    public static readonly ChartSeriesColorDto[] ColorPalette = new ChartSeriesColorDto[] {
        (ChartSeriesColorDto)"#007e8f",
        (ChartSeriesColorDto)"#de425b",
        (ChartSeriesColorDto)"#05c401",
        (ChartSeriesColorDto)"#ffa600",
        (ChartSeriesColorDto)"#7c39c0",
        (ChartSeriesColorDto)"#1acdcc",
        (ChartSeriesColorDto)"#810400",
        (ChartSeriesColorDto)"#ef9bbd",
        Red,
        Blue,
        Black,
    };

    #endregion

    #region Methods

    /// <summary>
    /// Counts are looked up per palette hex code, so colors absent from the map count as zero, and
    /// the stable OrderBy lets the earliest least-used entry win; e.g. first two entries used once
    /// each, others never, returns the third.
    /// </summary>
    public static ChartSeriesColorDto GetNextFreeColor(Dictionary<ComparableLineVisual, int> usedColors)
         => ColorPalette
            .Take(..^3) // Exclude black, red and blue 
            .Select(i => i)
            .ToArray()
            .OrderBy(i => usedColors.GetValueOrDefault(new(i.ToHexColorCode()), 0))
            .First();

    /// <summary>
    /// Groups equal line visuals of the series and counts each group.
    /// </summary>
    public static ChartSeriesColorDto GetNextFreeColor(ChartSettingsDto chart)
        => GetNextFreeColor(
            chart.Series
                .Select(i => i.ToLineVisual())
                .Select(i => i)
                .GroupBy(i => i)
                .ToDictionary(i => i.First(), i => i.Count()));

    public static ChartSeriesColorDto GetNextFreeColor(UpdateChartSettingsDto chart)
        => GetNextFreeColor(
            chart.Series
                .Select(i => i.ToLineVisual())
                .Select(i => i)
                .GroupBy(i => i)
                .ToDictionary(i => i.First(), i => i.Count()));

    public static ChartSeriesColorDto GetE12Color() => Black;

    public static ChartSeriesColorDto GetE1Color() => Red;

    public static ChartSeriesColorDto GetE2Color() => Blue;

    /// <summary>
    /// Slots without a line color all share one fallback key in the counts.
    /// </summary>
    public static ChartSeriesColorDto GetNextFreeColor(DataViewSlotDto[] slots)
        => GetNextFreeColor(
            slots
                .Select(i => new ComparableLineVisual(i.Style?.LineColor?.ToHexColorCode() ?? ""))
                .Select(i => i)
                .GroupBy(i => i)
                .ToDictionary(i => i.First(), i => i.Count()));

    public static ChartSeriesColorDto GetNextFreeColorReusingColorsInSameGroup(DataViewSlotDto[] slots, ScriptExecutionReferenceDto forScriptExecution)
    {
        DataViewSlotDto? existing = slots
            .FirstOrDefault(i => i.ScriptExecution?.Experiment == forScriptExecution.Experiment && i.ScriptExecution.Script == forScriptExecution.Script);
        // A matching slot with a color reuses it; no match, or a match without color, falls
        // through to least-used selection.
        if (existing?.Style?.LineColor is ChartSeriesColorDto color)
        {
            return color;
        }

        return GetNextFreeColor(
            slots
                .Select(i => new ComparableLineVisual(i.Style?.LineColor?.ToHexColorCode() ?? ""))
                .Select(i => i)
                .GroupBy(i => i)
                .ToDictionary(i => i.First(), i => i.Count()));
    }
    #endregion
}
