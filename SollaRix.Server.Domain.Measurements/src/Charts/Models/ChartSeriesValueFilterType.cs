/*
 * How series values are filtered. Absolut is zero, so an unset value means Absolut.
 */
namespace SollaRix.Server.Domain.Measurements.Charts.Models;

public enum ChartSeriesValueFilterType
{
    Absolut = 0,
    RelativeFromLast = 1,
}
