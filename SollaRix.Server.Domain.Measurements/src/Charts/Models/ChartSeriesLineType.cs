/*
 * Line styles for chart series. None is zero, so an unset value means None.
 */
namespace SollaRix.Server.Domain.Measurements.Charts.Models;

public enum ChartSeriesLineType
{
    /// <summary>
    /// The values are explicit, so reordering members keeps each number.
    /// </summary>
    None = 0,
    Auto = 10,
    Line = 20,
    SimpleDashedLine = 30
}
