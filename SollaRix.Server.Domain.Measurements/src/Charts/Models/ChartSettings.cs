/*
 * Plain records for how a chart is stored: axes, series with their style and fields, value filters
 * and an optional limit on data points. ChartSettings and TemplateChartSettings carry the same
 * chart fields. They differ only in the id and in their series type, and only ChartSeries has a
 * SourceSlotId. A series plots one IChartSeriesField against another, and that field is either a
 * named database field or a formula. The point limit is written polymorphically under a "_t"
 * discriminator, so its concrete type survives JSON.
 */
using System.Text.Json.Serialization;

namespace SollaRix.Server.Domain.Measurements.Charts.Models;

/// <summary>
/// A chart of a data view as it is stored; ChartSettingsExtensions maps it to and from its DTOs.
/// </summary>
public record ChartSettings
{
    public Guid Id { get; set; }
    public int Position { get; set; }
    public bool ShowXZero { get; set; }
    public bool ShowYZero { get; set; }
    public bool AspectRatioOneToOne { get; set; }
    /// <summary>
    /// Null means no limit object is stored; the interface type makes System.Text.Json add the "_t"
    /// discriminator.
    /// </summary>
    public IDataPointLimitation? DataPointLimitation { get; set; }
    /// <summary>
    /// The axis and series arrays start empty rather than null on a new instance.
    /// </summary>
    public ChartAxis[] XAxes { get; set; } = [];
    public ChartAxis[] YAxes { get; set; } = [];
    public ChartSeries[] Series { get; set; } = [];
    public ChartSettingsFilter? InitialFilter { get; set; }
    /// <summary>
    /// Nullable, so "not set" is kept apart from an explicit false.
    /// </summary>
    public bool? IsInitiallyCollapsed { get; set; }
}

/// <summary>
/// A chart of a charts template: a chart without its id, whose series name no slot.
/// </summary>
public record TemplateChartSettings
{
    public int Position { get; set; }
    public bool ShowXZero { get; set; }
    public bool ShowYZero { get; set; }
    public bool AspectRatioOneToOne { get; set; }
    public IDataPointLimitation? DataPointLimitation { get; set; }
    public ChartAxis[] XAxes { get; set; } = [];
    public ChartAxis[] YAxes { get; set; } = [];
    public TemplateChartSeries[] Series { get; set; } = [];
    public ChartSettingsFilter? InitialFilter { get; set; }
    public bool? IsInitiallyCollapsed { get; set; }
}

public record ChartSeries : IChartSeries
{
    public string YAxisId { get; set; } = string.Empty;
    /// <summary>
    /// null! only silences the nullable warning; a new series has no field until one is assigned,
    /// so YField and XField must be set before use.
    /// </summary>
    public IChartSeriesField YField { get; set; } = null!;
    public string XAxisId { get; set; } = string.Empty;
    public IChartSeriesField XField { get; set; } = null!;
    public ChartSeriesLabel[] LabelFields { get; set; } = [];
    public string? Name { get; set; }
    public ChartSeriesStyle? Style { get; set; }
    public bool? InitiallyVisible { get; set; }
    /// <summary>
    /// Names the output file the series reads from; it defaults to an empty string.
    /// </summary>
    public string SourceFileName { get; set; } = string.Empty;
    /// <summary>
    /// Only the stored series has this; a template series has no slot and is otherwise identical.
    /// </summary>
    public Guid? SourceSlotId { get; set; }
}

public record TemplateChartSeries : IChartSeries
{
    public string YAxisId { get; set; } = string.Empty;
    public IChartSeriesField YField { get; set; } = null!;
    public string XAxisId { get; set; } = string.Empty;
    public IChartSeriesField XField { get; set; } = null!;
    public ChartSeriesLabel[] LabelFields { get; set; } = [];
    public string? Name { get; set; }
    public ChartSeriesStyle? Style { get; set; }
    public bool? InitiallyVisible { get; set; }
    public string SourceFileName { get; set; } = string.Empty;
}

public record ChartAxis
{
    public string AxisId { get; set; } = string.Empty;
    public bool Invert { get; set; }
    public bool Absolute { get; set; }
    public bool Log { get; set; }
    public string Unit { get; set; } = string.Empty;
    public string DataType { get; set; } = string.Empty;
    public string Format { get; set; } = string.Empty;
    /// <summary>
    /// Null leaves the initial range open; From and To are required, so a range always has both
    /// bounds.
    /// </summary>
    public ChartAxisVisibleRange? InitialVisibleRange { get; set; }
}

public record ChartAxisVisibleRange
{
    /// <summary>
    /// Bounds are held as strings, not numbers, so they take the same text form whatever the axis's
    /// DataType.
    /// </summary>
    public required string From { get; set; }
    public required string To { get; set; }
}

/// <summary>
/// Records, so two series over the same fields count as one definition (DistinctBySeriesDefinition).
/// </summary>
public record ChartSeriesDatabaseField : IChartSeriesField
{
    public required string Name { get; set; }
    public string Unit { get; set; } = string.Empty;
    /// <summary>
    /// A database field suggests its own name as a label; a formula field suggests its formula
    /// text.
    /// </summary>
    public string LabelSuggestion => Name;
}

public record ChartSeriesFormulaField : IChartSeriesField
{
    public required string Formula { get; set; }
    public string Unit { get; set; } = string.Empty;
    public string LabelSuggestion => Formula;
}

public record ChartSeriesLabel
{
    public required string Field { get; set; }
    public required string Unit { get; set; }
    public required string Format { get; set; }
}

public record ChartSeriesStyle
{
    public ChartSeriesLineType? LineType { get; set; }
    public ChartSeriesMarkerType? MarkerType { get; set; }
    public ChartSeriesColor? LineColor { get; set; }
    /// <summary>
    /// A new style has AutoMarker on unless it is set to false.
    /// </summary>
    public bool AutoMarker { get; set; } = true;
}

public record ChartSeriesColor
{
    /// <summary>
    /// The name is optional beside the R, G and B components, which default to 0.
    /// </summary>
    public string? Name { get; set; }
    public int R { get; set; }
    public int G { get; set; }
    public int B { get; set; }
}

public record ChartSettingsFilter
{
    public bool IsEnabled { get; set; }
    /// <summary>
    /// Null filters are allowed and are kept separate from the IsEnabled switch.
    /// </summary>
    public ChartSeriesValueFilter[]? Filters { get; set; }
}

/// <summary>
/// One entry per field; each field can carry several ranges.
/// </summary>
public record ChartSeriesValueFilter(string FieldName, ChartSeriesValueFilterRange[] Ranges);

/// <summary>
/// Each side has its own type and value, and both are nullable, so either side can be left unset.
/// </summary>
public record ChartSeriesValueFilterRange(
    ChartSeriesValueFilterType? FilterTypeFrom,
    double? FieldValueFrom,
    ChartSeriesValueFilterType? FilterTypeTo,
    double? FieldValueTo);

/// <summary>
/// MaxDataPointLimitation, tagged "max", is the only registered subtype.
/// </summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "_t")]
[JsonDerivedType(typeof(MaxDataPointLimitation), "max")]
public interface IDataPointLimitation;

public record MaxDataPointLimitation : IDataPointLimitation
{
    /// <summary>
    /// Max is an int and defaults to 0.
    /// </summary>
    public int Max { get; set; }
}
