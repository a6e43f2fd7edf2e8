using System.Text.Json.Serialization;

namespace SollaRix.Server.Domain.Common.Contract.Charts;

/// <summary>
/// Source of a series axis: a database field or a formula over fields.
/// </summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "_t")]
[JsonDerivedType(typeof(ChartSeriesDatabaseFieldDto), "database")]
[JsonDerivedType(typeof(ChartSeriesFormulaFieldDto), "formula")]
public interface IChartSeriesFieldDto
{
    string Unit { get; }

    string LabelSuggestion { get; }
}

public record ChartSeriesDatabaseFieldDto : IChartSeriesFieldDto
{
    public string Name { get; set; } = string.Empty;

    public string Unit { get; set; } = string.Empty;

    public string LabelSuggestion => Name;

    /// <summary>
    /// A new field with no name and unit, for a series whose field is still to be picked.
    /// </summary>
    public static ChartSeriesDatabaseFieldDto Empty => new();

    public static explicit operator ChartSeriesDatabaseFieldDto((string Name, string Unit) field) => new() { Name = field.Name, Unit = field.Unit };
}

public record ChartSeriesFormulaFieldDto : IChartSeriesFieldDto
{
    public string Formula { get; set; } = string.Empty;

    public string Unit { get; set; } = string.Empty;

    public string LabelSuggestion => Formula;

    /// <summary>
    /// The stream column the formula's values are written to.
    /// </summary>
    public string Identifier => Formula;
}

public record ChartSeriesLabelDto
{
    public required string Field { get; set; }

    public required string Unit { get; set; }

    public required string Format { get; set; }
}
