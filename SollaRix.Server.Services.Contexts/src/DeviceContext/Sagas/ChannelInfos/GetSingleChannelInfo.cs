/*
 * Returns one channel info by its ResponseId, with its state taken from the live device connection
 * and falling back to Disconnected.
 */
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface;
using SollaRix.Server.Contract.Contexts.DeviceContext.Saga.ChannelInfos;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.ChannelInfos;

public class GetSingleChannelInfo : IHandleSingleQuery<GetSingleQuery, ChannelInfo>
{
    private readonly IReadModelReader<ChannelInfo> _reader;
    private readonly IControllerCollection _controllerCollection;

    public GetSingleChannelInfo(IReadModelReader<ChannelInfo> reader, IControllerCollection controllerCollection)
    {
        _reader               = reader;
        _controllerCollection = controllerCollection;
    }

    public Task<ChannelInfo> HandleAsync(GetSingleQuery query, CancellationToken token)
    {
        // FirstOrDefault lets an unknown id yield null, which is returned as is without filling in
        // a state.
        var channel = _reader.Get().FirstOrDefault(item => item.ResponseId == query.ResponseId);
        if (channel != null)
        {
            var device = _controllerCollection.GetConnection(channel.DeviceId);
            if (device == null)
            {
                channel.ChannelInfoState = UsbConnectionState.Disconnected.ToString();
            }
            else
            {
                // A connection whose ChannelId equals the channel's ResponseId supplies the state
                // string. Without one, the channel reports Disconnected.
                var deviceInterface = device.State.Connections.SingleOrDefault(item => item.ChannelId == channel.ResponseId);

                channel.ChannelInfoState = deviceInterface?.State.ToString() ??
                                           UsbConnectionState.Disconnected.ToString();
            }
        }

        // No work is awaited, so the result is wrapped in a completed task.
        return Task.FromResult(channel);
    }
}
