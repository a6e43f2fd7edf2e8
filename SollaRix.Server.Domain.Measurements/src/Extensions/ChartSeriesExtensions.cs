/*
 * Drops chart series that repeat an X and Y field pair, keeping the first of each.
 */
using SollaRix.Server.Domain.Measurements.Charts.Models;

namespace SollaRix.Server.Domain.Measurements.Extensions;

public static class ChartSeriesExtensions
{
    public static IEnumerable<T> DistinctBySeriesDefinition<T>(this IEnumerable<T> series)
        where T : IChartSeries
    {
        // Groups on a hash of both field hashes; GroupBy keeps first-appearance order.
        return series.GroupBy(i => HashCode.Combine(i.XField.GetHashCode(), i.YField.GetHashCode()))
            .Select(g => g.First());
    }
}
