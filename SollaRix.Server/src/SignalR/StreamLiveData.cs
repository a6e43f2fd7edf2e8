/*
 * Forwards a live-data publisher's observable into a channel writer until the stream ends, is
 * cancelled or is stopped. StartAsync looks up the publisher in the registry and subscribes with
 * deduplication and per-item channel writes. It then stays awaited, polling _isComplete, so the
 * caller's context stays alive. The observable's Finally callback, StopAsync, Dispose and the
 * cancellation check all share _isComplete, and any of them ends the wait. On every path the
 * writer is completed before StartAsync returns.
 */
using System.Reactive.Linq;
using System.Threading.Channels;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Streams.LiveData;

namespace SollaRix.Server.SignalR;

public class StreamLiveData<T> : IDisposable where T : ILiveDataPublishable
{
    private readonly ILogger _logger;
    private readonly ILiveDataRegistry _registry;
    private readonly StreamLiveDataConfig _config;
    private string _name = string.Empty;
    /// <summary>
    /// Set once the stream should end; it also guards the single Complete call in the Finally
    /// callback.
    /// </summary>
    private bool _isComplete;
    
    public StreamLiveData(ILogger logger, ILiveDataRegistry registry, StreamLiveDataConfig config)
    {
        _logger = logger;
        _registry = registry;
        _config = config;
    }

    /// <summary>
    /// Starts the StreamLiveData process.
    /// </summary>
    /// <remarks>
    /// No need to call StopAsync because Token will be cancled as soon as channel closed.
    /// </remarks>
    /// <param name="channelWriter"></param>
    /// <param name="token"></param>
    /// <param name="name"></param>
    public async Task StartAsync(ChannelWriter<T> channelWriter, CancellationToken token, string name)
    {
        _name = name;
        try
        {
            token.Register(() =>
            {
                _logger.LogTrace("LiveDataStream-{Client}-{Name} => Token requested Cancellation", _config.ClientId, _name);
            });
            var publisher = _registry.GetPublisher<T>(_config.ExperimentId, _config.ExperimentCellId,
                _config.ComposerId);
            // Without a publisher for this experiment, cell and composer, the reader gets an
            // empty, completed stream at once; the finally block's TryComplete then has nothing
            // left to do.
            if (publisher is null)
            {
                _logger.LogInformation("LiveDataStream-{Client}-{Name} => No Publisher -> Pushing complete", _config.ClientId, _name);
                channelWriter.Complete();
                return;
            }


            // Finally runs when the observable completes or fails, or when cancelling the token
            // disposes the subscription. Complete would throw on a second call, hence the flag
            // check.
            publisher.DataObservable
                .Finally(() =>
                {
                    _logger.LogInformation("LiveDataStream-{Client}-{Name} => Completing Channel..", _config.ClientId, _name);
                    if (!_isComplete)
                    {
                        // Overall complete callback 
                        channelWriter.Complete();
                        _isComplete = true;
                    }
                })
                .DistinctUntilChanged()
                .SelectTryAsync(async publishable =>
                    {
                        // Consecutive duplicate items have already been dropped here; passing the
                        // token lets cancellation abort a write that is waiting for channel space.
                        await channelWriter.WriteAsync(publishable, token).ConfigureAwait(false);
                    }, "writing data to channel")
                .LogFailedResult(_logger)
                .Subscribe(token);

            // Polls every 100 ms. Cancellation either sets the flag here or makes Task.Delay throw
            // TaskCanceledException, which the catch below logs as a normal end.
            while (!_isComplete)
            {
                if (token.IsCancellationRequested)
                {
                    _isComplete = true; // stop observable
                }
                else
                {
                    // wating until operation is completed manulally or cancelled to keep context
                    await Task.Delay(100, token).ConfigureAwait(false);
                }
            }

            _logger.LogInformation("LiveDataStream-{Client}-{Name} => Measurement Live Values: Pushing complete", _config.ClientId, _name);
        }
        catch (TaskCanceledException)
        {
            _logger.LogTrace("LiveDataStream-{Client}-{Name} => Got TaskCanceledException obviously from cancelling stream", _config.ClientId, _name);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "LiveDataStream-{Client}-{Name} => Channel Error", _config.ClientId, _name);
        }
        finally
        {
            // This completes the writer on error, cancellation or stop paths when the Finally
            // callback has not already done so.
            channelWriter.TryComplete(); // TryComplete returns false if already completed
            _isComplete = true;
        }
    }

    public Task StopAsync()
    {
        _isComplete = true;
        return Task.CompletedTask;
    }
    public void Dispose()
    {
        _isComplete = true;
    }
}
