using System.Globalization;
using System.Text.Json.Serialization;

namespace SollaRix.Server.Domain.Common.Contract.Charts;

/// <summary>
/// A chart of a data view: its axes, series, point limit and initial value filter.
/// </summary>
public record ChartSettingsDto
{
    public Guid Id { get; set; }

    public int Position { get; set; }

    public bool ShowXZero { get; set; }

    public bool ShowYZero { get; set; }

    public bool AspectRatioOneToOne { get; set; }

    public IDataPointLimitationDto? DataPointLimitation { get; set; }

    public ChartAxisDto[] XAxes { get; set; } = [];

    public ChartAxisDto[] YAxes { get; set; } = [];

    public ChartSeriesDto[] Series { get; set; } = [];

    public ChartSettingsFilterDto? InitialFilter { get; set; }

    public bool? IsInitiallyCollapsed { get; set; }
}

/// <summary>
/// One series of a chart. Style is what the user chose; ResolvedStyle what is drawn.
/// </summary>
public record ChartSeriesDto
{
    public string YAxisId { get; set; } = string.Empty;

    public IChartSeriesFieldDto YField { get; set; } = null!;

    public string XAxisId { get; set; } = string.Empty;

    public IChartSeriesFieldDto XField { get; set; } = null!;

    public ChartSeriesLabelDto[] LabelFields { get; set; } = [];

    public string? Name { get; set; }

    public ChartSeriesStyleDto? Style { get; set; }

    public ResolvedChartSeriesStyleDto? ResolvedStyle { get; set; }

    public bool? InitiallyVisible { get; set; }

    public string? SourceFileName { get; set; }

    public Guid? SourceSlotId { get; set; }

    private string? _resolvedYName;

    /// <summary>
    /// The name the series is shown and its visibility kept under: the resolved one when set, else its name, else the Y field's label.
    /// </summary>
    public string? ResolvedYName
    {
        get => _resolvedYName ?? (string.IsNullOrWhiteSpace(Name) ? YField?.LabelSuggestion : Name);
        set => _resolvedYName = value;
    }
}

public record ChartSeriesStyleDto
{
    public ChartSeriesLineTypeDto? LineType { get; set; }

    public ChartSeriesMarkerTypeDto? MarkerType { get; set; }

    public ChartSeriesColorDto? LineColor { get; set; }

    public bool AutoMarker { get; set; } = true;

    /// <summary>
    /// The style a new data view slot starts with: automatic line and marker in the given colour.
    /// </summary>
    public static ChartSeriesStyleDto DefaultSlotsStyle(ChartSeriesColorDto color) => new()
    {
        LineType = ChartSeriesLineTypeDto.Auto,
        MarkerType = ChartSeriesMarkerTypeDto.Point,
        LineColor = color,
        AutoMarker = true,
    };
}

public record ResolvedChartSeriesStyleDto
{
    public ChartSeriesLineTypeDto LineType { get; set; }

    public ChartSeriesMarkerTypeDto MarkerType { get; set; }

    public bool AutoMarker { get; set; }

    public ChartSeriesColorDto LineColor { get; set; } = null!;

    public int[] LineTypeDashArray { get; set; } = [];
}

/// <summary>
/// A colour; "#RRGGBB" converts to it and back.
/// </summary>
public record ChartSeriesColorDto
{
    public string? Name { get; set; }

    public int R { get; set; }

    public int G { get; set; }

    public int B { get; set; }

    public string ToHexColorCode() => $"#{R:X2}{G:X2}{B:X2}";

    public static explicit operator ChartSeriesColorDto(string hexColorCode)
    {
        var hex = hexColorCode.TrimStart('#');
        return new ChartSeriesColorDto
        {
            Name = hexColorCode,
            R = int.Parse(hex[..2], NumberStyles.HexNumber),
            G = int.Parse(hex[2..4], NumberStyles.HexNumber),
            B = int.Parse(hex[4..6], NumberStyles.HexNumber),
        };
    }
}

public enum ChartSeriesLineTypeDto
{
    None = 0,
    Auto = 10,
    Line = 20,
    SimpleDashedLine = 30,
    Point = 40,
    MovingAvg = 50,
    Dashed = 60,
    _16_5or5_16 = 70,
    Solid = 80,
    DashedAll = 90,
    NoLine = 100,
}

public enum ChartSeriesMarkerTypeDto
{
    None = 0,
    Point = 10,
    Cross = 20,
    Circle = 30,
}

[JsonPolymorphic(TypeDiscriminatorPropertyName = "_t")]
[JsonDerivedType(typeof(MaxDataPointLimitationDto), "max")]
public interface IDataPointLimitationDto;

/// <summary>
/// Draws at most Max points per series.
/// </summary>
public record MaxDataPointLimitationDto : IDataPointLimitationDto
{
    public int Max { get; set; }
}

/// <summary>
/// Value filters applied when the chart opens, while IsEnabled.
/// </summary>
public record ChartSettingsFilterDto(bool IsEnabled, ChartSeriesValueFilterDto[] Filters);

public record ChartSeriesValueFilterDto(string FieldName, ChartSeriesValueFilterRangeDto[] Ranges);

/// <summary>
/// One range of a value filter; the filter dialog edits its bounds in place.
/// </summary>
public record ChartSeriesValueFilterRangeDto(
    ChartSeriesValueFilterTypeDto? FilterTypeFrom,
    double? FieldValueFrom,
    ChartSeriesValueFilterTypeDto? FilterTypeTo,
    double? FieldValueTo)
{
    public ChartSeriesValueFilterTypeDto? FilterTypeFrom { get; set; } = FilterTypeFrom;
    public double? FieldValueFrom { get; set; } = FieldValueFrom;
    public ChartSeriesValueFilterTypeDto? FilterTypeTo { get; set; } = FilterTypeTo;
    public double? FieldValueTo { get; set; } = FieldValueTo;
}

/// <summary>
/// Absolut and LessEqual bound a range with fixed values (From &lt;= value &lt;= To); RelativeFromLast counts back from
/// the field's last value; Equal (From only) keeps the lines whose value is From. The server's stream and templates
/// know Absolut and RelativeFromLast: the UI hands LessEqual and Equal on as absolute ranges.
/// </summary>
public enum ChartSeriesValueFilterTypeDto
{
    Absolut = 0,
    RelativeFromLast = 1,
    LessEqual = 2,
    Equal = 3,
}
