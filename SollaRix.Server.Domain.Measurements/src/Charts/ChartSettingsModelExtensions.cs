/*
 * Turns chart configuration DTOs into domain chart models, and turns stored chart settings into
 * template settings. Each top-level ToModel builds a ChartSettings by calling the smaller ToModel
 * overloads for axes, series, fields, styles, filters and data-point limitation, and these in turn
 * go down to the enum mappings. Optional parts that arrive as null stay null. A DTO subtype or
 * enum value that has no mapping throws. The class has no fields, so calls share no state and need
 * no order.
 */
using SollaRix.Server.Domain.Measurements.Charts.Models;
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Extensions;

namespace SollaRix.Server.Domain.Measurements.Charts;

public static class ChartSettingsModelExtensions
{
    /// <summary>
    /// Each axis and series is converted one by one into new arrays. The data-point limitation and
    /// the initial filter go through their nullable overloads, so a missing one gives null in the
    /// model.
    /// </summary>
    public static ChartSettings ToModel(this ChartSettingsDto dto) => new()
    {
        Position = dto.Position,
        Id = dto.Id,
        ShowXZero = dto.ShowXZero,
        ShowYZero = dto.ShowYZero,
        DataPointLimitation = dto.DataPointLimitation?.ToModel(),
        AspectRatioOneToOne = dto.AspectRatioOneToOne,
        XAxes = dto.XAxes.Select(i => i.ToModel()).ToArray(),
        YAxes = dto.YAxes.Select(i => i.ToModel()).ToArray(),
        Series = dto.Series.Select(i => i.ToModel()).ToArray(),
        InitialFilter = dto.InitialFilter.ToModel(),
        IsInitiallyCollapsed = dto.IsInitiallyCollapsed
    };
    
    /// <summary>
    /// Apart from IsInitiallyCollapsed, this maps the same fields as the ChartSettingsDto overload.
    /// IsInitiallyCollapsed is not taken from the update DTO but carried over from oldChart.
    /// Without oldChart it becomes null.
    /// </summary>
    public static ChartSettings ToModel(this UpdateChartSettingsDto dto, ChartSettings? oldChart = null) => new()
    {
        Position = dto.Position,
        Id = dto.Id,
        ShowXZero = dto.ShowXZero,
        ShowYZero = dto.ShowYZero,
        DataPointLimitation = dto.DataPointLimitation?.ToModel(),
        AspectRatioOneToOne = dto.AspectRatioOneToOne,
        XAxes = dto.XAxes.Select(i => i.ToModel()).ToArray(),
        YAxes = dto.YAxes.Select(i => i.ToModel()).ToArray(),
        Series = dto.Series.Select(i => i.ToModel()).ToArray(),
        InitialFilter = dto.InitialFilter.ToModel(),
        IsInitiallyCollapsed = oldChart?.IsInitiallyCollapsed
    };

    /// <summary>
    /// Axes are copied into new arrays that hold the same axis objects. The limitation and the
    /// filter are shared by reference. Series first pass through DistinctBySeriesDefinition and are
    /// then turned into template series. The Id is not carried into the template.
    /// </summary>
    public static TemplateChartSettings ToTemplateModel(this ChartSettings dto) => new()
    {
        Position = dto.Position,
        ShowXZero = dto.ShowXZero,
        ShowYZero = dto.ShowYZero,
        DataPointLimitation = dto.DataPointLimitation,
        AspectRatioOneToOne = dto.AspectRatioOneToOne,
        XAxes = dto.XAxes.Select(i => i).ToArray(),
        YAxes = dto.YAxes.Select(i => i).ToArray(),
        Series = dto.Series.DistinctBySeriesDefinition().Select(i => i.ToTemplateModel()).ToArray(),
        InitialFilter = dto.InitialFilter,
        IsInitiallyCollapsed = dto.IsInitiallyCollapsed,
    };

    /// <summary>
    /// Only MaxDataPointLimitationDto is mapped. Null gives null, and any other implementation
    /// throws NotSupportedException.
    /// </summary>
    public static IDataPointLimitation? ToModel(this IDataPointLimitationDto? dto) => dto switch
    {
        null => null,
        MaxDataPointLimitationDto max => new MaxDataPointLimitation
        {
            Max = max.Max
        },
        _ => throw new NotSupportedException($"Type {dto.GetType().Name} cannot be converted to a model")
    };

    /// <summary>
    /// The null-forgiving operator changes nothing at run time, so this is a plain null check: a
    /// missing filter gives null. The filter list is converted by the nullable array overload
    /// further down.
    /// </summary>
    public static ChartSettingsFilter? ToModel(this ChartSettingsFilterDto? dto) => dto == null!
        ? null
        : new ChartSettingsFilter()
        {
            IsEnabled = dto.IsEnabled,
            Filters = dto.Filters.ToModel()
        };

    public static ChartAxis ToModel(this ChartAxisDto dto) => new()
    {
        Absolute = dto.Absolute,
        Format = dto.Format,
        Invert = dto.Invert,
        Log = dto.Log,
        Unit = dto.Unit,
        AxisId = dto.AxisId,
        DataType = dto.DataType,
        InitialVisibleRange = dto.InitialVisibleRange.ToModel()
    };

    /// <summary>
    /// A null range gives null, so the axis keeps no initial visible range.
    /// </summary>
    public static ChartAxisVisibleRange? ToModel(this ChartAxisVisibleRangeDto? dto) => dto == null!
        ? null
        : new ChartAxisVisibleRange
        {
            From = dto.From,
            To = dto.To
        };
    
    /// <summary>
    /// Both fields and labels must be present here. The style goes through its own ToModel.
    /// </summary>
    public static ChartSeries ToModel(this ChartSeriesDto dto) => new()
    {
        YAxisId = dto.YAxisId,
        YField = dto.YField.ToModel(),
        LabelFields = dto.LabelFields.Select(l => l.ToModel()).ToArray(),
        XAxisId = dto.XAxisId,
        XField = dto.XField.ToModel(),
        Name = dto.Name,
        Style = dto.Style.ToModel(),
        InitiallyVisible = dto.InitiallyVisible,
        SourceFileName = dto.SourceFileName,
        SourceSlotId = dto.SourceSlotId
    };

    /// <summary>
    /// Axis IDs are always set to empty strings, whatever the update DTO holds. A null YField,
    /// XField, SourceFileName or SourceSlotId throws NullReferenceException with the field name. A
    /// null Style is allowed and stays null.
    /// </summary>
    public static ChartSeries ToModel(this UpdateChartSeriesDto dto) => new()
    {
        YAxisId = "",
        YField = dto.YField?.ToModel() ?? throw new NullReferenceException("YField is missing a value"),
        LabelFields = dto.LabelFields.Select(l => l.ToModel()).ToArray(),
        XAxisId = "",
        XField = dto.XField?.ToModel() ?? throw new NullReferenceException("XField is missing a value"),
        Name = dto.Name,
        Style = dto.Style?.ToModel(),
        InitiallyVisible = dto.InitiallyVisible,
        SourceFileName = dto.SourceFileName ?? throw new NullReferenceException("SourceFileName is missing a value"),
        SourceSlotId = dto.SourceSlotId ?? throw new NullReferenceException("SourceSlotId is missing a value"),
    };

    /// <summary>
    /// SourceSlotId is not copied into the template, and the axis IDs are cleared to empty strings.
    /// YField and SourceFileName must be set or NullReferenceException is thrown. XField, labels
    /// and style are passed on by reference as they are.
    /// </summary>
    public static TemplateChartSeries ToTemplateModel(this ChartSeries dto) => new()
    {
        YAxisId = "",
        YField = (dto.YField ?? throw new NullReferenceException("YField is missing a value")),
        LabelFields = dto.LabelFields,
        XAxisId = "",
        XField = dto.XField,
        Name = dto.Name,
        Style = dto.Style,
        InitiallyVisible = dto.InitiallyVisible,
        SourceFileName = dto.SourceFileName ?? throw new NullReferenceException("SourceFileName is missing a value"),
    };
    
    /// <summary>
    /// Formula fields and database fields are the only field kinds mapped. Any other
    /// IChartSeriesFieldDto throws NotSupportedException.
    /// </summary>
    public static IChartSeriesField ToModel(this IChartSeriesFieldDto dto) => dto switch
    {
        ChartSeriesFormulaFieldDto formula => new ChartSeriesFormulaField
        {
            Formula = formula.Formula,
            Unit = formula.Unit,
        },
        ChartSeriesDatabaseFieldDto database => new ChartSeriesDatabaseField
        {
            Name = database.Name,
            Unit = database.Unit,
        },
        _ => throw new NotSupportedException($"Type {dto.GetType().Name} cannot be converted to a model")
    };
    public static ChartSeriesLabel ToModel(this ChartSeriesLabelDto dto) => new()
    {
        Field = dto.Field,
        Unit = dto.Unit,
        Format = dto.Format
    };

    /// <summary>
    /// A null color DTO gives null. Otherwise the name and the R, G, B parts are copied unchanged.
    /// </summary>
    public static ChartSeriesColor? ToModel(this ChartSeriesColorDto? dto) => dto == null!
        ? null
        : new ChartSeriesColor
        {
            Name = dto.Name,
            R = dto.R,
            G = dto.G,
            B = dto.B
        };

    /// <summary>
    /// The nullable overload returns null for null and passes any value to the non-nullable
    /// overload below.
    /// </summary>
    public static ChartSeriesLineType? ToModel(this ChartSeriesLineTypeDto? dto) => dto == null
            ? null
            : dto.Value.ToModel();
    /// <summary>
    /// Each listed value maps to the enum member of the same name. A value outside the listed ones,
    /// such as an undefined integer cast to the enum, throws ArgumentOutOfRangeException.
    /// </summary>
    public static ChartSeriesLineType ToModel(this ChartSeriesLineTypeDto dto) => dto switch
    {
        ChartSeriesLineTypeDto.None => ChartSeriesLineType.None,
        ChartSeriesLineTypeDto.Line => ChartSeriesLineType.Line,
        ChartSeriesLineTypeDto.Auto => ChartSeriesLineType.Auto,
        ChartSeriesLineTypeDto.SimpleDashedLine => ChartSeriesLineType.SimpleDashedLine,
        _ => throw new ArgumentOutOfRangeException(nameof(dto), $"Not expected line type DTO value: {dto}")
    };

    /// <summary>
    /// Same pattern as the line type: null stays null, and any other value is mapped by the
    /// overload below, which throws for an unlisted value.
    /// </summary>
    public static ChartSeriesMarkerType? ToModel(this ChartSeriesMarkerTypeDto? dto) => dto == null
            ? null
            : dto.Value.ToModel();
    public static ChartSeriesMarkerType ToModel(this ChartSeriesMarkerTypeDto dto) => dto switch
    {
        ChartSeriesMarkerTypeDto.None => ChartSeriesMarkerType.None,
        ChartSeriesMarkerTypeDto.Point => ChartSeriesMarkerType.Point,
        ChartSeriesMarkerTypeDto.Cross => ChartSeriesMarkerType.Cross,
        ChartSeriesMarkerTypeDto.Circle => ChartSeriesMarkerType.Circle,
        _ => throw new ArgumentOutOfRangeException(nameof(dto), $"Not expected marker type DTO value: {dto}")
    };

    /// <summary>
    /// A null array gives null, which is different from an empty array. An empty array gives an
    /// empty array.
    /// </summary>
    public static ChartSeriesValueFilter[]? ToModel(this ChartSeriesValueFilterDto[]? dtos)
        => dtos == null
            ? null
            : dtos.Select(d => d.ToModel()).ToArray();

    /// <summary>
    /// The field name is kept, and each range is converted in order into a new array.
    /// </summary>
    public static ChartSeriesValueFilter ToModel(this ChartSeriesValueFilterDto dtos)
        => new ChartSeriesValueFilter(
            dtos.FieldName,
            dtos.Ranges.Select(r => r.ToModel()).ToArray()
        );

    /// <summary>
    /// The from and to filter types are converted separately from each other. The field values are
    /// passed through unchanged.
    /// </summary>
    public static ChartSeriesValueFilterRange ToModel(this ChartSeriesValueFilterRangeDto dto)
        => new ChartSeriesValueFilterRange(
            dto.FilterTypeFrom.ToModel(),
            dto.FieldValueFrom,
            dto.FilterTypeTo.ToModel(),
            dto.FieldValueTo
        );
    
    public static ChartSeriesValueFilterType? ToModel(this ChartSeriesValueFilterTypeDto? dto)
        => dto == null
            ? null
            : dto.Value.ToModel();

    /// <summary>
    /// Absolut and RelativeFromLast are the only values mapped. Any other value throws
    /// ArgumentOutOfRangeException, which carries the rejected value.
    /// </summary>
    public static ChartSeriesValueFilterType ToModel(this ChartSeriesValueFilterTypeDto dto) => dto switch
    {
        ChartSeriesValueFilterTypeDto.Absolut => ChartSeriesValueFilterType.Absolut,
        ChartSeriesValueFilterTypeDto.RelativeFromLast => ChartSeriesValueFilterType.RelativeFromLast,
        _ => throw new ArgumentOutOfRangeException(nameof(dto), dto, null)
    };
    
}
