/*
 * Converts chart settings models into DTOs, and turns series style DTOs back into models. The main
 * ToDto sends every series through the per-series ToDto and builds axes whose titles come from the
 * series' X or Y field labels. It then gives the finished series DTOs dash patterns so that lines
 * of the same color can be told apart. Multi-cell views keep only the first series as a template
 * and emit one copy per slot, while single-cell views can reuse a style already resolved on the
 * default slot. The update variants copy the stored configuration without resolving styles, and
 * small overloads map nested values, passing null through or throwing on unknown subtypes and enum
 * values.
 */
using System;
using System.Linq;
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Measurements.Contract.LineVisuals;
using SollaRix.Server.Domain.Measurements.Contract.Units;
using SollaRix.Server.Domain.Measurements.DataViews.Models;
using SollaRix.Server.Utils.Common.Extensions;
using ChartSeries = SollaRix.Server.Domain.Measurements.Charts.Models.ChartSeries;
using ChartSeriesColor = SollaRix.Server.Domain.Measurements.Charts.Models.ChartSeriesColor;
using ChartSeriesDatabaseField = SollaRix.Server.Domain.Measurements.Charts.Models.ChartSeriesDatabaseField;
using ChartSeriesFormulaField = SollaRix.Server.Domain.Measurements.Charts.Models.ChartSeriesFormulaField;
using ChartSeriesLabel = SollaRix.Server.Domain.Measurements.Charts.Models.ChartSeriesLabel;
using ChartSeriesLineType = SollaRix.Server.Domain.Measurements.Charts.Models.ChartSeriesLineType;
using ChartSeriesMarkerType = SollaRix.Server.Domain.Measurements.Charts.Models.ChartSeriesMarkerType;
using ChartSeriesStyle = SollaRix.Server.Domain.Measurements.Charts.Models.ChartSeriesStyle;
using ChartSeriesValueFilter = SollaRix.Server.Domain.Measurements.Charts.Models.ChartSeriesValueFilter;
using ChartSeriesValueFilterRange = SollaRix.Server.Domain.Measurements.Charts.Models.ChartSeriesValueFilterRange;
using ChartSeriesValueFilterType = SollaRix.Server.Domain.Measurements.Charts.Models.ChartSeriesValueFilterType;
using ChartSettings = SollaRix.Server.Domain.Measurements.Charts.Models.ChartSettings;
using ChartSettingsFilter = SollaRix.Server.Domain.Measurements.Charts.Models.ChartSettingsFilter;
using IDataPointLimitation = SollaRix.Server.Domain.Measurements.Charts.Models.IDataPointLimitation;
using MaxDataPointLimitation = SollaRix.Server.Domain.Measurements.Charts.Models.MaxDataPointLimitation;
using IChartSeriesField = SollaRix.Server.Domain.Measurements.Charts.Models.IChartSeriesField;

namespace SollaRix.Server.Domain.Measurements.Charts;

/// <summary>
/// Besides mapping, two members write back to the model they receive: ToDto(ChartSettings) replaces
/// Series in multi-cell views, and both series converters replace a null LabelFields with an empty
/// array.
/// </summary>
public static class ChartSettingsExtensions
{
    /// <summary>
    /// Builds the full DTO for one chart in the given data view. defaultSlot supplies the fallback
    /// slot id and, for single-cell views, any resolved style; slots is read only in multi-cell
    /// views, where each entry yields one series. The steps after construction change the
    /// ResolvedStyle objects of the series DTOs already built.
    /// </summary>
    public static ChartSettingsDto ToDto(
        this ChartSettings settings, DataView dataView,
        ResolvedDataViewSlotDto defaultSlot, ResolvedDataViewSlotDto[] slots)
    {
        bool isMultiCell = dataView.Type == DataViewType.MultiCell;
        // MultiCell can have only one series as the template for other series.
        ChartSeriesDto[] seriesDtos;
        if (isMultiCell)
        {
            // First throws InvalidOperationException when a multi-cell chart has no series.
            // Reassigning Series changes the caller's model, and because the axes are built
            // afterwards, axis titles in multi-cell views come from the template alone.
            var templateSeries = settings.Series.First();
            settings.Series = [templateSeries];
            // Each slot gets its own DTO built from the template, with SourceSlotId overwritten by
            // that slot's id. Because the view is not single-cell, the style is resolved from the
            // template and not from the slot.
            seriesDtos = slots.Select(slot =>
            {
                var dto = templateSeries.ToDto(dataView, settings, slot);
                return dto with { SourceSlotId = slot.SlotId };
            }).ToArray();
        }
        else
        {
            // Every series is resolved against defaultSlot, so a series without its own
            // SourceSlotId takes the id of defaultSlot.
            seriesDtos = settings.Series.Select(i => i.ToDto(dataView, settings, defaultSlot)).ToArray();
        }

        var dto = new ChartSettingsDto
        {
            Position = settings.Position,
            Id = settings.Id,
            DataPointLimitation = settings.DataPointLimitation?.ToDto(),
            ShowXZero = settings.ShowXZero,
            ShowYZero = settings.ShowYZero,
            AspectRatioOneToOne = settings.AspectRatioOneToOne,
            XAxes = settings.XAxes.Select(i => i.ToDto(settings, true)).ToArray(),
            YAxes = settings.YAxes.Select(i => i.ToDto(settings, false)).ToArray(),
            Series = seriesDtos,
            InitialFilter = settings.InitialFilter?.ToDto(),
            IsInitiallyCollapsed = settings.IsInitiallyCollapsed,
        };

        // All 2d lines will be dashed.
        foreach (var series in dto.Series.Where(i => i.Style?.LineType == ChartSeriesLineTypeDto.SimpleDashedLine))
        {
            // The null-forgiving operator holds because the series ToDto always assigns a
            // ResolvedStyle. The presence of these fixed-dash series is also what shifts the dash
            // index of same-colored Auto series below.
            series.ResolvedStyle!.LineTypeDashArray = [5, 5];
        }

        // For all lines that are the same color set a dashed line so that the user
        // can distinguish the individual lines despite them being the same color.
        if (!isMultiCell)
        {
            // Only Auto series take part. The key is the hex code of the style color, so series
            // with no style or no color share the null key and are treated as one color.
            var seriesGroupedByColor = dto.Series.Where(
                    i => i.Style?.LineType == ChartSeriesLineTypeDto.Auto)
                .GroupBy(i => i.Style?.LineColor?.ToHexColorCode());

            // loop through all the colors
            foreach (var seriesDto in seriesGroupedByColor)
            {
                // count is the dash index handed to StrokeHelper; starting at 0 means the first
                // Auto series of a color gets index 0 unless a dashed series shares that color.
                int count = 0;
                // Count the number of series that are 2d and have the same color as the current color
                if (dto.Series.Any(se => se.Style?.LineType == ChartSeriesLineTypeDto.SimpleDashedLine && 
                                         se.Style?.LineColor?.ToHexColorCode() == seriesDto.Key))
                {
                    // The key comparison also matches when both sides are null, so an uncolored
                    // dashed series shifts the uncolored Auto series as well.
                    count++; // 2D lines are all dashed so we need to increase count when we have any.
                }

                // Every series in the group has LineType Auto, so the descending sort is stable
                // and keeps their original order. Example: one SimpleDashedLine series and three
                // Auto series, all red. The dashed one gets [5, 5], count becomes 1, and the Auto
                // series receive GetStrokeDash(1), (2) and (3). A null result becomes an empty
                // array and overwrites any dash array resolved earlier, including one copied from
                // a slot.
                foreach (var series in seriesDto.OrderByDescending(i => i.Style?.LineType))
                {
                    series.ResolvedStyle!.LineTypeDashArray = StrokeHelper.GetStrokeDash(count++) ?? [];
                }
            }
        }

        return dto;
    }

    /// <summary>
    /// Produces the stored-configuration form. Series go through the series ToUpdateDto, so there
    /// is no resolved style, no dash post-processing and no defaulting of SourceSlotId, and
    /// multi-cell series are not trimmed to the template.
    /// </summary>
    public static UpdateChartSettingsDto ToUpdateDto(this ChartSettings settings, bool isMultiCell)
    {
        return new UpdateChartSettingsDto
        {
            Position = settings.Position,
            Id = settings.Id,
            DataPointLimitation = settings.DataPointLimitation?.ToDto(),
            ShowXZero = settings.ShowXZero,
            ShowYZero = settings.ShowYZero,
            AspectRatioOneToOne = settings.AspectRatioOneToOne,
            XAxes = settings.XAxes.Select(i => i.ToDto(settings, true)).ToArray(),
            YAxes = settings.YAxes.Select(i => i.ToDto(settings, false)).ToArray(),
            Series = settings.Series.Select(i => i.ToUpdateDto()).ToArray(),
            InitialFilter = settings.InitialFilter?.ToDto()
        };
    }

    public static IDataPointLimitationDto? ToDto(this IDataPointLimitation? limitation)
    {
        if (limitation == null)
        {
            return null;
        }

        // Only MaxDataPointLimitation has a DTO form, and any other implementation throws
        // NotSupportedException. A new limitation type therefore needs its own arm here.
        return limitation switch
        {
            MaxDataPointLimitation c => new MaxDataPointLimitationDto
            {
                Max = c.Max
            },
            _ => throw new NotSupportedException(
                $"Type {limitation.GetType().Name} cannot be converted to DTO")
        };
    }

    public static ChartSettingsFilterDto ToDto(this ChartSettingsFilter model)
    {
        // A null Filters array becomes an empty one, so the filter DTO always carries an array.
        return new ChartSettingsFilterDto(model.IsEnabled, model.Filters.ToDto() ?? []);
    }

    /// <summary>
    /// The title is derived from the series rather than stored on the axis. Every series in the
    /// chart adds its title, whichever axis id it is bound to.
    /// </summary>
    private static ChartAxisDto ToDto(this Models.ChartAxis axis, Models.ChartSettings settings, bool isXAxis)
    {
        string name;
        if (isXAxis)
        {
            // Distinct drops repeated titles before joining, so two series titled Temp and one
            // titled Pressure contribute only two entries.
            name = settings.Series.Select(s => s.GetXAxisTitleSeriesName()).Distinct().JoinByComma();
        }
        else
        {
            name = settings.Series.Select(s => s.GetYAxisTitleSeriesName()).Distinct().JoinByComma();
        }

        // Format is used when it has text, otherwise Unit, and the result is normalized. Example:
        // with a blank Format and Unit bar, the name gets " [bar]" appended after normalization;
        // when both are blank no bracket is added.
        var format = axis.Format.OrIfNullOrWhiteSpace(axis.Unit)?.ToNormalizeUnitName();
        if (!format.IsNullOrWhiteSpace())
        {
            name += " [" + format + "]";
        }

        return new ChartAxisDto
        {
            Absolute = axis.Absolute,
            Format = axis.Format.ToNormalizeUnitName(),
            Invert = axis.Invert,
            Log = axis.Log,
            Unit = axis.Unit.ToNormalizeUnitName(),
            AxisId = axis.AxisId,
            DataType = axis.DataType,
            InitialVisibleRange = axis.InitialVisibleRange.ToDto(),
            ResolvedName = name
        };
    }

    private static string GetYAxisTitleSeriesName(this Models.ChartSeries series)
    {
        // Falls back from the series name to the Y field's label suggestion and then to the
        // literal "Y missing"; the final ?? turns a null result into an empty string.
        return series.Name.OrIfNullOrWhiteSpace(series.YField.LabelSuggestion.OrIfNullOrWhiteSpace("Y missing")) ?? "";
    }

    private static string GetXAxisTitleSeriesName(this Models.ChartSeries series)
    {
        // Unlike the Y title, this ignores the series name and uses only the X field's label
        // suggestion, with "X missing" as the fallback.
        return series.XField.LabelSuggestion.OrIfNullOrWhiteSpace("X missing") ?? "";
    }

    public static ChartAxisVisibleRangeDto? ToDto(this Models.ChartAxisVisibleRange range)
    {
        // A null range maps to null, which leaves the initial visible range unset on the axis DTO.
        if (range == null)
        {
            return null;
        }

        return new ChartAxisVisibleRangeDto
        {
            From = range.From,
            To = range.To
        };
    }

    /// <summary>
    /// Resolves one series for the chart. The style comes from defaultSlot when it has one in a
    /// single-cell view, otherwise from the series' own style with defaults.
    /// </summary>
    public static ChartSeriesDto ToDto(this Models.ChartSeries series, DataView dataView, Models.ChartSettings chart, ResolvedDataViewSlotDto defaultSlot)
    {
        if (series.LabelFields == null)
        {
            // For backward compatibility
            series.LabelFields = [];
        }

        ResolvedChartSeriesStyleDto? resolvedStyle = null;
        // For single cell the series are specific per cell, so we need to use the values calculated on the client side
        if (dataView.Type is DataViewType.SingleCell && defaultSlot.ResolvedStyle is { } slotStyle)
        {
            // Only single-cell views whose default slot already has a ResolvedStyle take this
            // path. The values are copied into a new DTO, so later reassignment of the dash array
            // does not change the slot's own object.
            resolvedStyle = new ResolvedChartSeriesStyleDto
            {
                LineType = slotStyle.LineType,
                MarkerType = slotStyle.MarkerType,
                AutoMarker = slotStyle.AutoMarker,
                LineColor = slotStyle.LineColor, LineTypeDashArray = slotStyle.LineTypeDashArray
            };
        }
        
        // For multi cell we calculate the series style here on the server because we have only one series that is used to generate all other series.
        if (resolvedStyle == null)
        {
            // Reached in multi-cell views and in single-cell views whose default slot has no
            // resolved style. Missing style parts default to an Auto line, a Point marker and
            // AutoMarker true.
            var lineColorDto = GetResolvedLineColor(dataView, chart, series);
            var lineTypeDashArray = GetSingleCellSeriesStorkeArray(dataView, chart, series) ?? [];
            resolvedStyle = new ResolvedChartSeriesStyleDto
            {
                LineType = series.Style?.LineType?.ToDto() ?? ChartSeriesLineTypeDto.Auto,
                MarkerType = series.Style?.MarkerType?.ToDto() ?? ChartSeriesMarkerTypeDto.Point,
                AutoMarker = series.Style?.AutoMarker ?? true,
                LineColor = lineColorDto, LineTypeDashArray = lineTypeDashArray
            };
        }

        // SourceSlotId keeps the series' own slot and falls back to the id of defaultSlot.
        return new ChartSeriesDto
        {
            YAxisId = series.YAxisId,
            YField = series.YField.ToDto(),
            LabelFields = series.LabelFields.Select(l => l.ToDto()).ToArray(),
            XAxisId = series.XAxisId,
            XField = series.XField.ToDto(),
            Name = series.Name,
            Style = series.Style.ToDto(),
            ResolvedStyle = resolvedStyle,
            InitiallyVisible = series.InitiallyVisible,
            SourceFileName = series.SourceFileName,
            SourceSlotId = series.SourceSlotId ?? defaultSlot.SlotId,
        };
    }

    /// <summary>
    /// In single-cell views the color comes from the slot whose id matches the series'
    /// SourceSlotId, then from the series style, then black. A missing slot, or one without a
    /// color, falls through to the next choice. Multi-cell views skip the slot lookup.
    /// </summary>
    public static ChartSeriesColorDto GetResolvedLineColor(DataView dataView, ChartSettings chart,
        ChartSeries series)
    {
        if (dataView.Type == DataViewType.SingleCell)
        {
            // SingleCell
            var slot = dataView.Slots.FirstOrDefault(i => i.SlotId == series.SourceSlotId);
            return slot?.Style?.LineColor.ToDto() ?? series.Style?.LineColor.ToDto() ??
                   ChartLineColorConstants.Black;
        }

        // MultiCell
        return series.Style?.LineColor.ToDto() ?? ChartLineColorConstants.Black;
    }

    public static int[] GetSingleCellSeriesStorkeArray(
        DataView dataView, ChartSettings chart, ChartSeries series)
    {
        // Hands the whole series list, the current series and selectors that read line type and
        // color as DTO values to the shared DataViewDto helper.
        return DataViewDto.GetStorkeArrayInternal(
            chart.Series, series, s => s.Style?.LineType?.ToDto(),
            s => s.Style?.LineColor.ToDto());
    }

    public static UpdateChartSeriesDto ToUpdateDto(this ChartSeries series)
    {
        // Same in-place replacement of a null LabelFields as in the series ToDto.
        if (series.LabelFields == null)
        {
            // For backward compatibility
            series.LabelFields = [];
        }

        // SourceSlotId is copied as stored and may stay null, unlike in ToDto, where it falls back
        // to the default slot.
        return new UpdateChartSeriesDto
        {
            YField = series.YField.ToDto(),
            LabelFields = series.LabelFields.Select(l => l.ToDto()).ToArray(),
            XField = series.XField.ToDto(),
            Name = series.Name,
            Style = series.Style.ToDto(),
            InitiallyVisible = series.InitiallyVisible,
            SourceFileName = series.SourceFileName,
            SourceSlotId = series.SourceSlotId
        };
    }

    public static IChartSeriesFieldDto ToDto(this IChartSeriesField field)
    {
        // Only formula and database fields are mapped; any other IChartSeriesField implementation
        // throws NotSupportedException.
        return field switch
        {
            ChartSeriesFormulaField c => new ChartSeriesFormulaFieldDto
            {
                Formula = c.Formula,
                Unit = c.Unit
            },
            ChartSeriesDatabaseField c => new ChartSeriesDatabaseFieldDto
            {
                Name = c.Name,
                Unit = c.Unit
            },
            _ => throw new NotSupportedException($"Type {field.GetType().Name} can not be converted to dto"),
        };
    }

    public static ChartSeriesLabelDto ToDto(this ChartSeriesLabel label)
    {
        return new ChartSeriesLabelDto
        {
            Field = label.Field,
            Unit = label.Unit,
            Format = label.Format
        };
    }

    public static ChartSeriesLineTypeDto ToDto(this ChartSeriesLineType lineType)
    {
        // One-to-one mapping; a value outside the four named members, such as a cast integer,
        // throws ArgumentOutOfRangeException.
        return lineType switch
        {
            ChartSeriesLineType.None => ChartSeriesLineTypeDto.None,
            ChartSeriesLineType.Line => ChartSeriesLineTypeDto.Line,
            ChartSeriesLineType.Auto => ChartSeriesLineTypeDto.Auto,
            ChartSeriesLineType.SimpleDashedLine => ChartSeriesLineTypeDto.SimpleDashedLine,
            _ => throw new ArgumentOutOfRangeException(nameof(lineType), $"Not expected line type value: {lineType}"),
        };
    }

    public static ChartSeriesMarkerTypeDto ToDto(this ChartSeriesMarkerType markerType)
    {
        // One-to-one mapping; a value outside the four named markers throws
        // ArgumentOutOfRangeException.
        return markerType switch
        {
            ChartSeriesMarkerType.None => ChartSeriesMarkerTypeDto.None,
            ChartSeriesMarkerType.Point => ChartSeriesMarkerTypeDto.Point,
            ChartSeriesMarkerType.Cross => ChartSeriesMarkerTypeDto.Cross,
            ChartSeriesMarkerType.Circle => ChartSeriesMarkerTypeDto.Circle,
            _ => throw new ArgumentOutOfRangeException(nameof(markerType), $"Not expected marker type value: {markerType}"),
        };
    }

    public static ChartSeriesColorDto? ToDto(this ChartSeriesColor? color)
    {
        // Null maps to null, so an uncolored style yields a DTO without a color and lets callers
        // fall back to their own defaults.
        if (color == null)
        {
            return null;
        }

        return new ChartSeriesColorDto
        {
            Name = color.Name,
            R = color.R,
            G = color.G,
            B = color.B
        };
    }

    public static ChartSeriesValueFilterDto[]? ToDto(this ChartSeriesValueFilter[]? models)
    {
        // Null stays null here; the ChartSettingsFilter conversion turns it into an empty array.
        if (models == null)
        {
            return null;
        }

        return models.Select(m => m.ToDto()).ToArray();
    }

    public static ChartSeriesValueFilterDto ToDto(this ChartSeriesValueFilter model)
    {
        return new ChartSeriesValueFilterDto(
            model.FieldName, model.Ranges.Select(r => r.ToDto()).ToArray());
    }

    public static ChartSeriesValueFilterRangeDto ToDto(this ChartSeriesValueFilterRange model)
    {
        // Each bound type is optional and goes through the nullable overload, so an open end of
        // the range stays null.
        return new ChartSeriesValueFilterRangeDto(
            model.FilterTypeFrom.ToDto(), model.FieldValueFrom, model.FilterTypeTo.ToDto(),
            model.FieldValueTo);
    }

    public static ChartSeriesValueFilterTypeDto? ToDto(this ChartSeriesValueFilterType? model)
    {
        if (!model.HasValue)
        {
            return null;
        }

        return model.Value.ToDto();
    }

    public static ChartSeriesValueFilterTypeDto ToDto(this ChartSeriesValueFilterType model)
    {
        // Only Absolut and RelativeFromLast are mapped, and any other value throws
        // ArgumentOutOfRangeException.
        return model switch
        {
            ChartSeriesValueFilterType.Absolut => ChartSeriesValueFilterTypeDto.Absolut,
            ChartSeriesValueFilterType.RelativeFromLast => ChartSeriesValueFilterTypeDto.RelativeFromLast,
            _ => throw new ArgumentOutOfRangeException(nameof(model), model, null)
        };
    }

    /// <summary>
    /// Inverse of the style ToDto below: a null DTO gives a null model, and each optional part
    /// stays null when absent.
    /// </summary>
    public static ChartSeriesStyle? ToModel(this ChartSeriesStyleDto? dto)
    {
        if (dto == null)
        {
            return null;
        }

        return new ChartSeriesStyle
        {
            LineType = dto.LineType?.ToModel(),
            MarkerType = dto.MarkerType?.ToModel(),
            LineColor = dto.LineColor.ToModel(),
            AutoMarker = dto.AutoMarker,
        };
    }

    /// <summary>
    /// Null passes through, which is why the chart code above reads Style with ?. when checking
    /// line types and colors.
    /// </summary>
    public static ChartSeriesStyleDto? ToDto(this ChartSeriesStyle? style)
    {
        if (style == null)
        {
            return null;
        }

        return new ChartSeriesStyleDto
        {
            LineType = style.LineType?.ToDto(),
            MarkerType = style.MarkerType?.ToDto(),
            LineColor = style.LineColor.ToDto(),
            AutoMarker = style.AutoMarker,
        };
    }
}
