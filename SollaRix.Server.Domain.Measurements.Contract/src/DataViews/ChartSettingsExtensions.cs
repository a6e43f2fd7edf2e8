/*
 * Converts chart settings and series DTOs into their update counterparts by copying each field
 * across. The settings conversion maps every series through the series conversion, so each nested
 * series gets the same null handling.
 */
using System.Linq;
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;

namespace SollaRix.Server.Domain.Measurements.Contract.DataViews;

public static class ChartSettingsExtensions
{
    public static UpdateChartSeriesDto ToUpdateDto(this ChartSeriesDto series)
    {
        // This assigns to the source series itself, so a null LabelFields is replaced on the
        // caller's object too, and the update DTO then holds that same array instance.
        series.LabelFields ??= System.Array.Empty<ChartSeriesLabelDto>();
        return new UpdateChartSeriesDto
        {
            YField = series.YField,
            LabelFields = series.LabelFields,
            XField = series.XField,
            Name = series.Name,
            Style = series.Style,
            InitiallyVisible = series.InitiallyVisible,
            SourceFileName = series.SourceFileName,
            SourceSlotId = series.SourceSlotId
        };
    }

    public static UpdateChartSettingsDto ToUpdateDto(this ChartSettingsDto settings)
    {
        return new UpdateChartSettingsDto
        {
            Position = settings.Position,
            Id = settings.Id,
            ShowXZero = settings.ShowXZero,
            ShowYZero = settings.ShowYZero,
            AspectRatioOneToOne = settings.AspectRatioOneToOne,
            XAxes = settings.XAxes,
            YAxes = settings.YAxes,
            Series = settings.Series.Select(i => i.ToUpdateDto()).ToArray(),
            InitialFilter = settings.InitialFilter,
            DataPointLimitation = settings.DataPointLimitation,
        };
    }
}
