/*
 * Answers paged queries for the channel infos of one device, ordered by channel number. It reads
 * the stored rows and then fills in each row's live connection state from the controller
 * collection. With a non-empty filter, a row matches when its channel name or cell tag contains
 * the filter, ignoring case.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface;
using SollaRix.Server.Contract.Contexts.DeviceContext.Saga.ChannelInfos;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.ChannelInfos;

public class GetAllChannelsPerDevice : IHandlePagedQuery<GetFilteredQueryByResponseId, ChannelInfo>
{
    private readonly IReadModelReader<ChannelInfo> _reader;
    private readonly IControllerCollection _controllerCollection;

    public GetAllChannelsPerDevice(IReadModelReader<ChannelInfo> reader, IControllerCollection controllerCollection)
    {
        _reader       = reader;
        _controllerCollection = controllerCollection;
    }

    public async Task<PagedQueryResponse<ChannelInfo>> HandleAsync(GetFilteredQueryByResponseId query, CancellationToken token)
    {
        // Both sides are lowercased, so the filter "ab" matches the name "Cell-AB1". A null or
        // empty filter matches on the device only.
        var response = !string.IsNullOrEmpty(query.Filter)
                         ? await _reader.GetResponseAsync(query,
                                                          item => item.ChannelNumber,
                                                          item => item.DeviceId == query.ResponseId &&
                                                                  (item.ChannelName.ToLower().Contains(query.Filter.ToLower()) ||
                                                                   item.CellTag.ToLower().Contains(query.Filter.ToLower())),
                                                          token)
                                        .ConfigureAwait(false)
                         : await _reader.GetResponseAsync(query,
                                                          item => item.ChannelNumber,
                                                          item => item.DeviceId == query.ResponseId,
                                                          token)
                                        .ConfigureAwait(false);

        // The state is set only on the rows of the returned page, and nothing here writes it back
        // to the store.
        foreach (var channel in response.Responses)
        {
            var device = _controllerCollection.GetConnection(channel.DeviceId);

            // A channel whose device has no live connection reports Disconnected, like the
            // single-channel query.
            if(device == null)
            {
                channel.ChannelInfoState = UsbConnectionState.Disconnected.ToString();
                continue;
            }

            // The channel's ResponseId is matched against the connection's ChannelId. No match
            // gives Disconnected, and two matches make SingleOrDefault throw.
            var deviceInterface = device.State.Connections.SingleOrDefault(item => item.ChannelId == channel.ResponseId);

            channel.ChannelInfoState = deviceInterface?.State.ToString() ??
                                       UsbConnectionState.Disconnected.ToString();
        }


        return response;
    }
}
