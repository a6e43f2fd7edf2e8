/*
 * Builds chart title text from the chart's series settings and the data view. The full title
 * groups series by X-axis label and lists each group's distinct Y names against that label. The
 * three Part methods return the Y names, the X labels and the aspect-ratio marker separately.
 * Single-cell data views name their Y values through ResolvedYName rather than the series name or
 * Y label.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts.Extensions;

public static class ChartExtensions
{
    public static string CreateChartTitle(this ChartSettingsDto settings, DataViewDto dataView)
    {
        // Example: series "Temp" and "Pressure" that share the X label "Time" give "Temp |
        // Pressure vs. Time". Separate X groups are then joined by JoinByComma.
        var modelChartGeneratedTitle = settings.Series
            .GroupBy(i => i.XField.LabelSuggestion)
            .Select(g => 
                    $"{g.Select(s => GetYFieldName(dataView, s)).Distinct().JoinBy(" | ")} vs. {g.Key}"
            ).JoinByComma();

        if (settings.AspectRatioOneToOne)
        {
            modelChartGeneratedTitle += " - 1:1";
        }

        return modelChartGeneratedTitle;
    }

    private static string GetYFieldName(DataViewDto dataView, ChartSeriesDto seriesDto)
    {
        // Single-cell views use the resolved Y name, or empty text when it is null.
        if (dataView.Type == DataViewTypeDto.SingleCell)
        {
            return seriesDto.ResolvedYName ?? "";
        }

        // Other views use the series name with the Y field's label suggestion as the
        // OrIfNullOrWhiteSpace alternative, and "-" when the result is null.
        return seriesDto.Name.OrIfNullOrWhiteSpace(seriesDto.YField.LabelSuggestion) ?? "-";
    }

    public static string CreateChartTitlePart1(this ChartSettingsDto settings, DataViewDto dataView)
    {
        // Both branches drop duplicate names before joining with " | ", so repeated series add
        // nothing.
        return dataView.Type == DataViewTypeDto.SingleCell
            ? settings.Series.Select(i => i.ResolvedYName.OrIfNullOrWhiteSpace(i.GetDefaultSeriesName(settings, dataView))
                                          ?? "").Distinct()
                .JoinBy(" | ")
            : settings.Series.Select(i => i.Name.OrIfNullOrWhiteSpace(i.YField.LabelSuggestion) ?? "").Distinct()
                .JoinBy(" | ");
    }

    public static string CreateChartTitlePart2(this ChartSettingsDto settings, DataViewDto dataView)
    {
        // Grouping yields one entry per distinct X label, and a null label becomes empty text.
        return settings.Series
                .GroupBy(i => i.XField.LabelSuggestion)
                .Select(i => i.Key ?? "")
                .JoinBy(" | ");
    }

    public static string CreateChartTitlePart3(this ChartSettingsDto settings)
    {
        // Unlike CreateChartTitle's " - 1:1" suffix, this returns the marker without a leading
        // space.
        if (settings.AspectRatioOneToOne)
        {
            return "- 1:1";
        }

        return string.Empty;
    }
}
