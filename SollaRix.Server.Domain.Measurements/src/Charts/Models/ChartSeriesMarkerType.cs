/*
 * Marker shapes for chart series. None is zero, so an unset value means None.
 */
namespace SollaRix.Server.Domain.Measurements.Charts.Models;

public enum ChartSeriesMarkerType
{
    None = 0,
    Point = 10,
    Cross = 20,
    Circle = 30
}
