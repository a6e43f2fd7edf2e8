/*
 * Names each device's log collection from its id and answers paged queries over that collection.
 * The handler points its reader at the device's collection and builds a predicate on DeviceId,
 * plus message text when a filter is given. It narrows by severity flags when a severity is set,
 * counts the matches and returns one page, newest Created first.
 */
namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.DeviceLogExecutions;

using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Server.Contract.Contexts.DeviceContext.Saga.DeviceLogExecutions;
using Server.Contract.Infrastructure.Queries;
using Server.Contract.Infrastructure.Queries.Queries;

public static class GetDeviceLogName
{
    /// <summary>
    /// The processor uses the same function when writing, so reads and writes resolve to one
    /// collection name per device.
    /// </summary>
    public static string LogCollectionName(Guid deviceId)
    => $"devicelog-{deviceId}";
}

public class GetFilteredDeviceLog :
    IHandlePagedQuery<GetFilteredDeviceLogQuery, DeviceLogDto>
{
    private readonly IReadModelReader<DeviceLogDto> _reader;

    public GetFilteredDeviceLog(IReadModelReader<DeviceLogDto> reader)
    {
        this._reader = reader;
    }

    public Task<PagedQueryResponse<DeviceLogDto>> HandleAsync(
        GetFilteredDeviceLogQuery query,
        CancellationToken token)
    {
        return Task.FromResult(this.GetResponse(
            query,
            item => item.Created,
            Predicate(query)));
    }

    /// <summary>
    /// A null, empty or whitespace filter matches on DeviceId alone. Otherwise LogMessage must also
    /// contain the filter text.
    /// </summary>
    private static Expression<Func<DeviceLogDto, bool>> Predicate(GetFilteredDeviceLogQuery query) =>
        string.IsNullOrWhiteSpace(query.Filter)
            ? item => item.DeviceId == query.DeviceId
            : item => item.LogMessage.Contains(query.Filter) && item.DeviceId == query.DeviceId;

    private PagedQueryResponse<DeviceLogDto> GetResponse<TOrderByKey>(
        GetFilteredDeviceLogQuery query,
        Expression<Func<DeviceLogDto, TOrderByKey>> orderBy,
        Expression<Func<DeviceLogDto, bool>> predicate)
    {
        // A page size of 0 becomes 100 and a page number of 0 becomes 1. Both values are written
        // back onto the query object.
        if (query.PageSize == 0)
        {
            query.PageSize = 100;
        }

        if (query.PageNumber == 0)
        {
            query.PageNumber = 1;
        }

        // The reader keeps its collection name between calls, so it is set again on every query
        // before reading.
        this._reader.CollectionName = GetDeviceLogName.LogCollectionName(query.DeviceId);

        // The severity narrowing is built twice, once for the count and once for the page, from
        // the same reader and arguments.
        var totalResults = query.Severity != null
            ? this._reader.HasFlags(this._reader.Get(), item => item.Severity, query.Severity).Count(predicate)
            : this._reader.Get().Count(predicate);
        // For example, 250 results with page size 100 give ceil(2.5) = 3 pages; page 3 skips 200
        // and takes the last 50.
        var totalPages = (int)Math.Ceiling((double)totalResults / query.PageSize);
        var skip = query.PageSize * (query.PageNumber - 1);

        var set = query.Severity != null
            ? this._reader.HasFlags(this._reader.Get(), item => item.Severity, query.Severity)
            : this._reader.Get();
        return new PagedQueryResponse<DeviceLogDto>
        {
            PageSize = query.PageSize,
            PageNumber = query.PageNumber,
            TotalPages = totalPages,
            TotalResults = totalResults,
            Responses = set.Where(predicate)
                .OrderByDescending(orderBy)
                .Skip(skip)
                .Take(query.PageSize)
                .ToList()
        };
    }
}
