/*
 * Reduces a list of values for a date to one value of its aggregation kind.
 */
namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Time;

public interface IStreamTimeAggregate<T>
{
    T Execute(IList<T> values, DateTimeOffset date);
    TimeAggregationEnum Enum { get; }
}
