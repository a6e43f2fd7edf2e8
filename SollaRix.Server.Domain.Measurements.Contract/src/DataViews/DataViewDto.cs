/*
 * Holds a data view passed across the server boundary and works out per-series chart line color
 * and dash pattern from it. In multi-cell views a series takes its color from the resolved slot
 * matching its source slot, then from its own style, then black. Other views use only the series
 * style color. Dash patterns come from grouping a chart's series that share a hex color, so series
 * of one color are told apart by dash. All three dash variants follow the same steps.
 */
using System.Diagnostics.CodeAnalysis;

using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.DataViews;

public record DataViewDto : IServerDto {
    public required Guid Id { get; set; }
    public DataViewSlotDto[] Slots { get; set; } = [];
    public ChartSettingsDto[] Charts { get; set; } = [];
    public required DataViewTypeDto Type { get; set; }
    public required string Name { get; set; }
    public required string Description { get; set; }
    public required ResolvedDataViewSlotDto[] ResolvedSlots { get; set; }
    public ChartSettingsFilterDto? InitialGlobalFilter { get; set; }

    public DateTimeOffset TemplateAppliedOn { get; set; }

    /// <summary>
    /// In multi-cell views a missing slot, slot style or slot color falls through to the series'
    /// own color and then to black, so the result is never null there; other views can return null.
    /// </summary>
    public ChartSeriesColorDto? GetResolvedLineColor(UpdateChartSettingsDto chart, UpdateChartSeriesDto series) {
        if (Type == DataViewTypeDto.MultiCell) {
            ChartSeriesColorDto? templateColor = ResolvedSlots
                .Where(_ => Type == DataViewTypeDto.MultiCell)
                .FirstOrDefault(i => i.SlotId == series.SourceSlotId)
                ?.Style?.LineColor;
            return templateColor ?? series.Style?.LineColor ?? ChartLineColorConstants.Black;
        }

        return series.Style?.LineColor;
    }

    /// <summary>
    /// Groups series with the same color rules that GetResolvedLineColor applies for this view
    /// type.
    /// </summary>
    public int[]? GetStorkeArray(UpdateChartSettingsDto chart, UpdateChartSeriesDto series) {
        if (Type == DataViewTypeDto.MultiCell) {
            return GetStorkeArray(chart, series,
                s => GetResolvedLineColor(chart, s));
        }

        return GetStorkeArray(chart, series, s => s.Style?.LineColor);
    }

    public int[]? GetStorkeArray(UpdateChartSettingsDto chart, UpdateChartSeriesDto targetSeries,
        Func<UpdateChartSeriesDto, ChartSeriesColorDto?> colorResolver) {
        string? targetColorKey = colorResolver(targetSeries)?.ToHexColorCode();
        // A series whose color cannot be resolved gets no dash pattern.
        if (targetColorKey is null) {
            return null;
        }

        // Colors are compared by hex code, so separate color objects with the same value fall into
        // one group, kept in chart.Series order.
        List<UpdateChartSeriesDto> seriesByColor = [.. chart.Series.Where(s => colorResolver(s)?.ToHexColorCode() == targetColorKey)];


        // Membership depends on the equality of the series type, so the target must compare equal
        // to one of chart.Series.
        if (!seriesByColor.Contains(targetSeries)) {
            return null;
        }

        // Point series get the fixed pattern [5, 5], and any type other than Point or Line gets
        // null.
        if (targetSeries.Style?.LineType == ChartSeriesLineTypeDto.Point) {
            return [5, 5];
        }

        if (targetSeries.Style?.LineType != ChartSeriesLineTypeDto.Line) {
            return null;
        }

        // The index passed to GetStrokeDash is 1 if any same-color series is a moving average,
        // plus the count of Line series before the target. For example, same-color series [Line A,
        // MovingAvg B, Line C] give A index 1 and C index 2; without B, A gets 0.
        int movingAvg = seriesByColor.Any(s => s.Style?.LineType == ChartSeriesLineTypeDto.MovingAvg) ? 1 : 0;
        int line = seriesByColor.TakeWhile(s => s != targetSeries).Count(s => s.Style?.LineType == ChartSeriesLineTypeDto.Line);

        return LineVisuals.StrokeHelper.GetStrokeDash(movingAvg + line);
    }

    /// <summary>
    /// Uses delegates to supply line type and color, so it works for any series type; being static,
    /// it reads no view state.
    /// </summary>
    public static int[]? GetStorkeArrayInternal<TSeries>(TSeries[] series, TSeries targetSeries,
        Func<TSeries, ChartSeriesLineTypeDto?> lineTypeResolver,
        Func<TSeries, ChartSeriesColorDto?> colorResolver) {
        string? targetColorKey = colorResolver(targetSeries)?.ToHexColorCode();
        if (targetColorKey is null) {
            return null;
        }

        List<TSeries> seriesByColor = [.. series.Where(s => colorResolver(s)?.ToHexColorCode() == targetColorKey)];

        if (!seriesByColor.Contains(targetSeries)) {
            return null;
        }

        if (lineTypeResolver(targetSeries) == ChartSeriesLineTypeDto.Point) {
            return [5, 5];
        }

        if (lineTypeResolver(targetSeries) != ChartSeriesLineTypeDto.Line) {
            return null;
        }

        int movingAvg = seriesByColor.Any(s => lineTypeResolver(s) == ChartSeriesLineTypeDto.MovingAvg) ? 1 : 0;
        // Equals is called on each element, so the array must hold no null entries.
        int line = seriesByColor.TakeWhile(s => !s!.Equals(targetSeries)).Count(s => lineTypeResolver(s) == ChartSeriesLineTypeDto.Line);

        return LineVisuals.StrokeHelper.GetStrokeDash(movingAvg + line);
    }

    /// <summary>
    /// Applies the same steps to stored ChartSettingsDto series, reading the line type from Style.
    /// </summary>
    public int[]? GetStorkeArrayInternal(ChartSettingsDto chart, ChartSeriesDto targetSeries,
        Func<ChartSeriesDto, ChartSeriesColorDto?> colorResolver) {
        string? targetColorKey = colorResolver(targetSeries)?.ToHexColorCode();
        if (targetColorKey is null) {
            return null;
        }

        List<ChartSeriesDto> seriesByColor = [.. chart.Series.Where(s => colorResolver(s)?.ToHexColorCode() == targetColorKey)];


        if (!seriesByColor.Contains(targetSeries)) {
            return null;
        }

        if (targetSeries.Style?.LineType == ChartSeriesLineTypeDto.Point) {
            return [5, 5];
        }

        if (targetSeries.Style?.LineType != ChartSeriesLineTypeDto.Line) {
            return null;
        }

        int movingAvg = seriesByColor.Any(s => s.Style?.LineType == ChartSeriesLineTypeDto.MovingAvg) ? 1 : 0;
        int line = seriesByColor.TakeWhile(s => s != targetSeries).Count(s => s.Style?.LineType == ChartSeriesLineTypeDto.Line);

        return LineVisuals.StrokeHelper.GetStrokeDash(movingAvg + line);
    }
}
