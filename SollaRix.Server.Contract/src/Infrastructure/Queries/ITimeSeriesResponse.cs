/*
 * Read model response stamped with a time and the id of its series.
 */
namespace SollaRix.Server.Contract.Infrastructure.Queries;

public interface ITimeSeriesResponse: IResponse
{
    DateTimeOffset TimeStamp { get; set; }
    Guid TimeSeriesId {get; set; }
}
