/*
 * Marks the field kinds a chart series axis can use, each with a label suggestion.
 */
using System.Text.Json.Serialization;

namespace SollaRix.Server.Domain.Measurements.Charts.Models;


/// <summary>
/// System.Text.Json writes and reads a "_t" property to choose the concrete type: "db" for the
/// database field and "formula" for the formula field.
/// </summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "_t")]
[JsonDerivedType(typeof(ChartSeriesDatabaseField), "db")]
[JsonDerivedType(typeof(ChartSeriesFormulaField), "formula")]
public interface IChartSeriesField
{
    string LabelSuggestion { get; }
}
