/*
 * Answers a paged query for one device channel's log entries, newest first. HandleAsync builds a
 * predicate on device and channel, adding a message-text match only when Filter is non-blank.
 * GetResponse then points the shared reader at that channel's collection, optionally narrows by
 * severity through HasFlags, counts matches and returns one page, all synchronously inside a
 * completed task.
 */
using SollaRix.Server.Contract.Contexts.DeviceContext.Saga.DeviceChannelLogExecutions;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.DeviceChannelLogExecutions;

using System.Linq.Expressions;

public class GetFilteredDeviceChannelLog : IHandlePagedQuery<GetFilteredChannelLogQuery, DeviceChannelLogDto>
{
    private readonly IReadModelReader<DeviceChannelLogDto> _reader;

    public GetFilteredDeviceChannelLog(IReadModelReader<DeviceChannelLogDto> reader)
    {
        _reader = reader;
    }

    /// <summary>
    /// Ordering key is Created, applied descending in GetResponse, so page 1 holds the most recent
    /// entries.
    /// </summary>
    public Task<PagedQueryResponse<DeviceChannelLogDto>> HandleAsync(GetFilteredChannelLogQuery query, CancellationToken token)
        => Task.FromResult(GetResponse(query, item => item.Created, Predicate(query)));

    private static Expression<Func<DeviceChannelLogDto, bool>> Predicate(GetFilteredChannelLogQuery query)
    {
        if (!string.IsNullOrWhiteSpace(query.Filter))
        {
            return item => item.LogMessage.Contains(query.Filter)
                           && item.DeviceId == query.DeviceId
                           && item.ChannelId == query.ChannelId;
        }
        else
        {
            return item => item.DeviceId == query.DeviceId && item.ChannelId == query.ChannelId;
        }
    }

    private PagedQueryResponse<DeviceChannelLogDto> GetResponse<TOrderByKey>(GetFilteredChannelLogQuery query, Expression<Func<DeviceChannelLogDto, TOrderByKey>> orderBy,
        Expression<Func<DeviceChannelLogDto, bool>> predicate)
    {
        // Zero means unset: page size becomes 100 and page number 1, written back into the query
        // so the response echoes them.
        if (query.PageSize == 0)
        {
            query.PageSize = 100;
        }

        if (query.PageNumber == 0)
        {
            query.PageNumber = 1;
        }

        // Must be set before any Get call below, since both the count and the page read from it.
        _reader.CollectionName = GetDeviceChannelLogName.LogCollectionName(query.DeviceId, query.ChannelId);

        var totalCount = query.Severity != null
            ? _reader.HasFlags(_reader.Get(), item => item.Severity, query.Severity).Count(predicate)
            : _reader.Get().Count(predicate);

        // Example: 250 matches at size 100 give ceil(2.5) = 3 pages; page 3 skips 200 and takes
        // 50.
        var totalPages = (int)Math.Ceiling(totalCount / (double)query.PageSize);
        var skip = query.PageSize * (query.PageNumber - 1);

        // Built the same way as the count source, so TotalResults matches what is paged.
        var itemsToRetrieve = query.Severity != null
            ? _reader.HasFlags(_reader.Get(), item => item.Severity, query.Severity)
            : _reader.Get();

        return new PagedQueryResponse<DeviceChannelLogDto>
        {
            PageSize = query.PageSize,
            PageNumber = query.PageNumber,
            TotalPages = totalPages,
            TotalResults = totalCount,
            Responses = itemsToRetrieve
                .Where(predicate)
                .OrderByDescending(orderBy)
                .Skip(skip)
                .Take(query.PageSize)
                .ToList()
        };
    }
}
