/*
 * Connects a live-data dispatcher to a channel writer for one client. The constructor builds a
 * client key from the config. StartAsync stores the writer and token and registers three callbacks
 * with the dispatcher, which then drives the stream. Appended items are written to the channel,
 * and the finished callback completes it. StartAsync must run before the dispatcher invokes any
 * callback, because the callbacks use the writer and token it stores.
 */
using System.Threading.Channels;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.ExperimentLiveData;
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;

namespace SollaRix.Server.SignalR;

public class LiveDataStream<T>
{
    private readonly ILogger _logger;
    private readonly ILiveDispatcher<T, ExperimentLiveDispatcherKey> _dispatcher;
    private readonly LiveDataConfig _config;
    private ChannelWriter<T> _channelWriter;
    private ClientKey<ExperimentLiveDispatcherKey> _key;
    private CancellationToken _token;

    public LiveDataStream(ILogger logger, ILiveDispatcher<T, ExperimentLiveDispatcherKey> dispatcher,
        LiveDataConfig config)
    {
        _logger = logger;
        _dispatcher = dispatcher;
        _config = config;
        // The key pairs the experiment, composer and cell with the client id, so each client gets
        // its own registration for the same experiment cell.
        _key = new ClientKey<ExperimentLiveDispatcherKey>(new ExperimentLiveDispatcherKey(config.ExperimentId, config.ComposerId, config.ExperimentCellId), config.ClientId);
    }
    
    public Task StartAsync(ChannelWriter<T> channelWriter, CancellationToken token)
    {
        _channelWriter = channelWriter;
        _token = token;

        _logger.LogTrace("Staring Live-Data for Type: {Type} on Client: {ClientId}, ExperimentId : {ExperimentId}, ComposerId {ComposerId}",
            typeof(T).Name,
            _config.ClientId,
            _config.ExperimentId, _config.ComposerId);
        
        return _dispatcher.RegisterConsumerAsync(_key, new ClientCallback<T>(FinishedCallbackAsync, IsLiveChangedCallbackAsync, AppendCallbackAsync));
    }
    
    private async Task AppendCallbackAsync(T data)
    {
        _logger.LogTrace("Received Live-Data for Type: {Type} on Client: {ClientId}, ExperimentId : {ExperimentId}, ComposerId {ComposerId}",
            typeof(T).Name,
            _config.ClientId,
            _config.ExperimentId, _config.ComposerId);
        // Once the token is cancelled, incoming items are no longer written and the writer is
        // completed instead; TryComplete tolerates repeated calls.
        if (_token.IsCancellationRequested)
        {
            _channelWriter.TryComplete();
        }
        else
        {
            try
            {
                await _channelWriter.WriteAsync(data, _token).ConfigureAwait(false);
            }
            catch (ChannelClosedException)
            {
                // WriteAsync throws this once the writer has been completed, for example by the
                // finished callback; the error is absorbed so the dispatcher callback does not
                // fail.
                _channelWriter.TryComplete();
            }
        }
    }

    private Task IsLiveChangedCallbackAsync(bool arg)
    {
        return Task.CompletedTask;
    }

    private Task FinishedCallbackAsync()
    {
        _logger.LogTrace("Stopped Live-Data for Type: {Type} on Client: {ClientId}, ExperimentId : {ExperimentId}, ComposerId {ComposerId}",
            typeof(T).Name,
            _config.ClientId,
            _config.ExperimentId, _config.ComposerId);
        _channelWriter.TryComplete();
        return Task.CompletedTask;
    }  
}
