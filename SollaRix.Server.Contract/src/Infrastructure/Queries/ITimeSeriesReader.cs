/*
 * Queries the entries of one time series by its id.
 */
namespace SollaRix.Server.Contract.Infrastructure.Queries;

public interface ITimeSeriesReader<T> where T : ITimeSeriesResponse
{
	IQueryable<T> Get(Guid id);
}
