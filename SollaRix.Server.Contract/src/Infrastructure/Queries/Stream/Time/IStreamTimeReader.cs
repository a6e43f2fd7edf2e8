/*
 * Reads a time stream from a start point; without further arguments it returns hourly averages.
 */
namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Time;

public interface IStreamTimeReader<T> where T : IStreamTimeValue
{
    Task<IEnumerable<T>> ReadAsync(Guid streamTimeId, DateTimeOffset startPoint, TimeResolutionEnum resolution = TimeResolutionEnum.Hours, TimeAggregationEnum timeAggregation = TimeAggregationEnum.Average);
}
