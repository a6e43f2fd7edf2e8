/*
 * Builds channel statistics for one connection and writes them to a stream named "statistics-"
 * plus the connection's stream name. Traffic messages are pushed into a subject, and multimeter
 * messages only replace the stored last reading. All other messages are ignored. The subject feeds
 * an Rx pipeline that sums traffic per second and pairs the totals with the last reading.
 * StartAsync builds that pipeline and registers the stream, writing an all-zero first entry.
 */
using NorraVio.Infrastructure;
using NorraVio.Infrastructure.Enums;
using NorraVio.Infrastructure.Messages;
using NorraVio.Infrastructure.Pipeline;
using NorraVio.Settings;
using RenneTra.Server;
using RenneTra.Shared.Data;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace NorraVio.Device.Pipeline;

public class StatisticHandler : HandlerBase, IHandleMessage
{
    private readonly IStreamCollector _collector;
    private readonly MqttStatisticsStreamSettings _settings;
    private ConnectionId? _connectionId;
    private IDisposable? _disposable;
    /// <summary>
    /// Starts as an empty reading, so statistics produced before any multimeter message still have
    /// a reading to pair with traffic.
    /// </summary>
    private MultimeterMessage _lastMultiMeterMessage = new();
    private EventLoopScheduler _scheduler = new();
    private Subject<BytesTransferredMessage>? _eventTrafficSubject;
    private bool _isDisposed;
    private IStream? _stream;


    public StatisticHandler(ILogger<StatisticHandler> logger, IStreamCollector collector,
        MqttStatisticsStreamSettings settings) : base(logger)
    {
        _collector = collector;
        _settings = settings;
    }

    public Task StartAsync(ConnectionId connectionId)
    {
        _connectionId = connectionId;
        var streamName = $"statistics-{connectionId.StreamName}";
        _eventTrafficSubject?.Dispose();
        _eventTrafficSubject = new Subject<BytesTransferredMessage>();
        // Work runs on one dedicated event-loop thread, and Buffer emits every second even without
        // traffic, which gives zero totals. Example: receives of 100 and 50 bytes and a send of 20
        // in one window give BytesReceived 150 and BytesSend 20. DistinctUntilChanged drops a
        // window only when its record compares equal to the previous one.
        _disposable = _eventTrafficSubject.ObserveOn(_scheduler)
            .Buffer(TimeSpan.FromSeconds(1))
            .Select(item => new MultimeterWithBytes(_lastMultiMeterMessage, new SendReceivedTransferredMessage
            {
                BytesReceived = item.Where(x => x.Type == DirectionType.Receive).Sum(x => x.BytesTransferred),
                BytesSend = item.Where(x => x.Type == DirectionType.Send).Sum(x => x.BytesTransferred)
            })).DistinctUntilChanged().Select(item => new ChannelStatisticsMessage(_connectionId.Id, item.MultiMeter,
                item.BytesTransferred)).Do(item =>
            {
                Logger.LogDebug("Persisting new Statistics. Statistics :{@Statistics}", item);
            }).Select(item =>
                Observable.FromAsync(async () =>
                {
                    // Concat performs the writes one at a time and in order. A failed write is
                    // logged and swallowed, so it does not end the subscription.
                    try
                    {
                        if (_stream != null)
                        {
                            await _stream.AddItemAsync(StreamItem.Create(item)).ConfigureAwait(false);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(e, "Error persisting Data to Eventstore.");
                    }

                    return true;
                })).Concat().Subscribe(_ => { }, exception =>
            {
                Logger.LogError(exception, "Error in persisting Statistics to Eventstore");
            });

        // _stream stays null until PrepareStreamAsync registers it, and any window emitted before
        // then is skipped by the null check.
        return Task.WhenAll(PrepareStreamAsync(streamName, connectionId.Id), StartProcessingAsync(connectionId));
    }

    public Task AppendToQueueAsync(IPipelineMessage message)
    {
        return AppendMessageAsync(message);
    }

    public Task StopAsync()
    {
        Complete();
        return Task.CompletedTask;
    }

    private async Task PrepareStreamAsync(string streamName, Guid connectionId)
    {
        var message = new ChannelStatisticsMessage(connectionId,
            new MultimeterMessage {I12 = 0, V12 = 0, I1R = 0, I2R = 0, V1R = 0, V2R = 0},
            new SendReceivedTransferredMessage {BytesReceived = 0, BytesSend = 0});
        _stream = _collector.RegisterStream(streamName, _settings.NumberOfItemsInStream, _settings.NumberOfItemsWarning,
            _settings.FullMode);

        await _stream.AddItemAsync(StreamItem.Create(message)).ConfigureAwait(false);
    }

    protected override Task ProcessMessageAsync(IPipelineMessage message)
    {
        switch (message)
        {
            case BytesTransferredMessage bytesTransferred:
                // Before StartAsync has run, the subject is null and the traffic is discarded.
                _eventTrafficSubject?.OnNext(bytesTransferred);
                break;
            case MultimeterPipelineMessage multimeter:
                _lastMultiMeterMessage = new MultimeterMessage
                {
                    I12 = multimeter.I12,
                    V12 = multimeter.V12,
                    I1R = multimeter.I1R,
                    I2R = multimeter.I2R,
                    V1R = multimeter.V1R,
                    V2R = multimeter.V2R
                };
                break;
        }

        return Task.CompletedTask;
    }

    protected override Task ProcessCompleteAsync()
    {
        // Completing the subject makes Buffer emit the current partial window before the sequence
        // ends.
        _eventTrafficSubject?.OnCompleted();
        return Task.CompletedTask;
    }

    protected override void Dispose(bool disposing)
    {
        if (_isDisposed)
        {
            return;
        }

        // The subscription is disposed before the subject and the scheduler that it depends on.
        if (disposing)
        {
            _disposable?.Dispose();
            _eventTrafficSubject?.Dispose();
            _scheduler.Dispose();
            _stream?.Dispose();
        }

        _isDisposed = true;
        base.Dispose(disposing);
    }

    private record MultimeterWithBytes(MultimeterMessage MultiMeter, SendReceivedTransferredMessage BytesTransferred);
}
