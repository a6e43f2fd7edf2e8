/*
 * Answers a paged query for the non-deleted channels of one device, whose id travels in the
 * query's ResponseId. It passes a name selector and a predicate to the reader.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.Channels;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using MediatR;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Queries.Channels;

public class GetAllChannelsPerDevice : IHandlePagedQuery<GetFilteredQueryByResponseId, Channel>
{
    private readonly IReadModelReader<Channel> _reader;

    public GetAllChannelsPerDevice(IReadModelReader<Channel> reader)
	{
		_reader = reader;
    }

    public async Task<PagedQueryResponse<Channel>> HandleAsync(GetFilteredQueryByResponseId query, CancellationToken token)
    {
        PagedQueryResponse<Channel> result;
        // A non-empty filter adds a case-insensitive substring match on the name by lowering both
        // sides; for example, the filter "Pump" matches a channel named "main pump 2". A null or
        // empty filter skips this match.
        if (!string.IsNullOrEmpty(query.Filter))
        {
            result = await _reader.GetResponseAsync(query, item => item.Name, item =>
            item.Name.ToLower().Contains(query.Filter.ToLower()) && item.DeviceId == query.ResponseId && item.IsDeleted == false, token).ConfigureAwait(false);
        }
        else
        {
            result = await _reader.GetResponseAsync(query, item => item.Name,
            item => item.DeviceId == query.ResponseId && item.IsDeleted == false, token).ConfigureAwait(false);
        };
        return result;
    }
}
