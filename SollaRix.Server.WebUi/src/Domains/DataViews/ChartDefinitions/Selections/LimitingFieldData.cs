namespace SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections;

/// <summary>
/// The field of the chart's first series that later series are limited to: a database field by
/// name and unit, a formula field (no name) by unit only.
/// </summary>
public record LimitingFieldData(string? Name, string? Unit);
