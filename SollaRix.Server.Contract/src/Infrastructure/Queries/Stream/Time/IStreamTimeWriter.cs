/*
 * Writes values to a time stream together with the aggregate functions to apply.
 */
namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Time;

public interface IStreamTimeWriter<T>
{
    Task WriteAsync(Guid streamTimeId, IEnumerable<T> values, IList<IStreamTimeAggregate<T>> aggregateFunctions);
}
