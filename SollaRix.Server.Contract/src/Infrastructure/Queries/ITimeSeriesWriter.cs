/*
 * Appends entries to a time series, or deletes a series by id.
 */
namespace SollaRix.Server.Contract.Infrastructure.Queries;

public interface ITimeSeriesWriter<T> where T: ITimeSeriesResponse
{
    Task AppendAsync(T dto);
    Task DeleteAsync(Guid id);
}
