/*
 * Converts one measurement's events into series data along two paths: a catch-up subscription
 * replays stored events, writing saved points into chunks and storing positions, while live values
 * pushed in from outside are mapped and forwarded to a bounded channel. Both paths map raw value
 * lists through _fieldIndex, which is built from the measurement header and gives the positions of
 * the x, y, point-in-time and attribute fields. StartAsync has to run before catch-up events
 * arrive; it loads the header first and stops the processor if there is none. A footer marks the
 * measurement finished and cancels the live-channel token, and ResetAsync clears stored progress
 * and starts again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SeriesExecution.SeriesCatchupWrapper;
using SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Measurements.MeasurementHeader;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SeriesExecution;

public class SeriesExecutionProcessor : IDisposable, ISeriesExecutionProcessor
{
  private readonly Microsoft.Extensions.Logging.ILogger _logger;
  private readonly IStreamCatchupSubscriptionHandler _catchup;
  private readonly SeriesExecutionProcessorConfig _config;
  private readonly IStreamPositionRepository _position;
  /// <summary>
  /// Built from the processor type, series id and measurement id, so there is one stored position
  /// per series/measurement pair; StartAsync reads it, HandlePositionAsync writes it, and
  /// ResetAsync clears it.
  /// </summary>
  private readonly StreamPositionPrimaryKey _positionPrimaryKey;
  private readonly IStreamRepository _streamRepository;
  private readonly IStreamChunkWriter _writer;
  private readonly ProcessSeriesExecuting _seriesExecuting;
  private readonly CompositeDisposable _disposable = new();
  private IDisposable? _wrapperDisposable;

  #region Chunker State

  /// <summary>
  /// Null until a header has been read; live values that arrive before then are skipped by
  /// SkipWhile.
  /// </summary>
  private MeasurementFieldIndex? _fieldIndex;
  /// <summary>
  /// Holds the last chunk id the writer returned other than -1. It stays 0 while nothing has been
  /// written, so footer handling then skips closing chunks.
  /// </summary>
  private int _lastWrittenChunkId;

  #endregion

  #region Live Values

  /// <summary>
  /// Cancelled when a footer is seen; its token is passed to every pending live-channel write.
  /// </summary>
  private readonly CancellationTokenSource _liveTokenSource;

  /// <summary>
  /// Sentinel value; FirstLivePointInTime holds it until the first live point arrives.
  /// </summary>
  private readonly TimeSpan _livePointInitialTimeSpan = TimeSpan.MaxValue;

  private readonly Subject<MeasurementValueList> _liveSubject = new();
  private readonly Subject<SeriesData> _liveStreamSubject = new();


  #endregion

  /// <summary>
  /// True from construction; HandleLiveAsync sets it to false once catch-up has reached the live
  /// position.
  /// </summary>
  public bool IsTransferring { get; private set; } = true;

  public SeriesExecutionProcessor(SeriesExecutionProcessorConfig config, IStreamCatchupSubscriptionHandler catchupSubscription,
    IStreamPositionRepository position, IStreamChunkWriter writer,
    IStreamRepository streamRepository, Microsoft.Extensions.Logging.ILogger logger)
  {
    _config = config;
    _seriesExecuting = config.SeriesExecuting;
    _catchup = catchupSubscription;
    _position = position;
    _writer = writer;
    _streamRepository = streamRepository;
    _logger = logger;

    // Disposing _disposable later also disposes this subject together with the Rx subscriptions.
    _liveStreamSubject.DisposeWith(_disposable);
    FirstLivePointInTime = _livePointInitialTimeSpan;
    _positionPrimaryKey = new StreamPositionPrimaryKey(typeof(SeriesExecutionProcessor), _seriesExecuting.SeriesId, _seriesExecuting.MeasurementId);

    _liveTokenSource = new CancellationTokenSource();
    // The live pipeline is wired and connected in the constructor, so LiveReader can be consumed
    // before StartAsync runs.
    LiveReader = InitStreamingLiveDataObservable(_liveTokenSource.Token);
  }

  private ChannelReader<SeriesData> InitStreamingLiveDataObservable(CancellationToken token)
  {
    // Capacity 1000 with DropOldest: when the single reader falls behind, writes do not wait; the
    // oldest buffered point is discarded instead.
    var channel = Channel.CreateBounded<SeriesData>(new BoundedChannelOptions(1000) { SingleReader = true, SingleWriter = true, FullMode = BoundedChannelFullMode.DropOldest });

    // -> _liveStream
    DeclareLiveStreamSubject(channel.Writer, token);

    // Publish shares one upstream subscription between the two subscribers below, and Connect runs
    // only after both are attached, so the first point reaches both. SkipWhile stops skipping for
    // good once _fieldIndex is set. DistinctUntilChanged drops a point only when it repeats the
    // previous one, e.g. times 10s, 10s, 11s pass as 10s, 11s.
    var live =
      _liveSubject
        .SkipWhile(_ => _fieldIndex == null) // Ignore Live Data. Wait for Measurement Header to be arrived
        .Select(item => _fieldIndex.GetDataPoint(item))
        .DistinctUntilChanged(item => item.PointInTime) // NtpClock returns the same value for the same time, skip these
        .Publish();

    // this must be first to set FirstLivePointInTime
    live
      .Take(1)
      .Catch((Exception e) =>
      {
        // Errors end only this one-shot subscription; FirstLivePointInTime then keeps its sentinel
        // value.
        _logger.LogError(e, "Error handling first live data");
        return Observable.Empty<SeriesData>();
      })
      .Subscribe(item =>
      {
        // Set once, from the first point mapped after the header has arrived.
        FirstLivePointInTime = item.PointInTime;
        _logger.LogInformation("Processor-{Name}-{SeriesId}-{MeasurementId} -> Got first Point in Time from Live-Data : {PointInTime}", _seriesExecuting.SeriesName,
          _seriesExecuting.SeriesId,
          _seriesExecuting.MeasurementId,
          item.PointInTime);
      })
      .DisposeWith(_disposable);

    // -> channel
    live
      .Subscribe(item => _liveStreamSubject.OnNext(item),
        exception => _liveStreamSubject.OnError(exception),
        () => _liveStreamSubject.OnCompleted())
      .DisposeWith(_disposable);

    live.Connect();
    return channel.Reader;
  }

  /// <summary>
  /// Null items are filtered out; an error is logged and ends the stream quietly. Finally completes
  /// the channel writer on completion, on error or on disposal, so readers of LiveReader always see
  /// the end. Subscribe discards the task returned by WriteToLiveChannelAsync.
  /// </summary>
  private void DeclareLiveStreamSubject(ChannelWriter<SeriesData> channelWriter, CancellationToken token)
  {
    // -> Live Channel
    _liveStreamSubject
      .Where(item => item != null)
      .Catch((Exception e) =>
      {
        _logger.LogError(e, "Error handling live stream data");
        return Observable.Empty<SeriesData>();
      })
      .Finally(() =>
      {
        _logger.LogTrace("Processor-{Name}-{SeriesId}-{MeasurementId} -> Completing Live Channel", _seriesExecuting.SeriesName, _seriesExecuting.SeriesId,
          _seriesExecuting.MeasurementId);
        channelWriter.Complete();
      })
      .Subscribe(item => WriteToLiveChannelAsync(channelWriter, item, token))
      .DisposeWith(_disposable);
  }

  /// <summary>
  /// The task is not awaited by its caller, so every failure is caught and logged here and never
  /// propagates. Cancellation through the live token is logged as its own case.
  /// </summary>
  private async Task WriteToLiveChannelAsync(ChannelWriter<SeriesData> channelWriter, SeriesData item, CancellationToken token)
  {
    _logger.LogTrace("Processor-{Name}-{SeriesId}-{MeasurementId} -> WriteToLiveChannelAsync, item pit:{Pit}",
      _seriesExecuting.SeriesName,
      _seriesExecuting.SeriesId,
      _seriesExecuting.MeasurementId,
      item.PointInTime);

    try
    {
      await channelWriter.WriteAsync(item, token).ConfigureAwait(false);
    }
    catch (TaskCanceledException)
    {
      _logger.LogWarning("Processor-{Name}-{SeriesId}-{MeasurementId} -> WriteToLiveChannelAsync was canceled", _seriesExecuting.SeriesName,
        _seriesExecuting.SeriesId,
        _seriesExecuting.MeasurementId);
    }
    catch (Exception ex)
    {
      _logger.LogWarning(ex, "Processor-{Name}-{SeriesId}-{MeasurementId} -> error writing to Live Channel", _seriesExecuting.SeriesName, _seriesExecuting.SeriesId,
        _seriesExecuting.MeasurementId);
    }
  }


  /// <summary>
  /// Disposes the catch-up subscription first and then all Rx subscriptions; disposing the
  /// live-channel subscription runs its Finally and completes the channel.
  /// </summary>
  public void Dispose()
  {
    _wrapperDisposable?.Dispose();
    _disposable.Dispose();
  }

  #region handlers

  /// <summary>
  /// Reached either from a LiveCatchupEvent or from a data batch that contains a footer. It sets
  /// StreamingNotificationSent on the shared SeriesExecuting object before the optional callback
  /// runs.
  /// </summary>
  private async Task HandleLiveAsync()
  {
    HasImportedAllEventStoreEvents = true;
    IsTransferring = false;
    _seriesExecuting.StreamingNotificationSent = true;
    if (_config.SeriesReadyForStreamerCallback != null) await _config.SeriesReadyForStreamerCallback.Invoke(_seriesExecuting).ConfigureAwait(false);
  }

  private Task HandlePositionAsync(PositionSavePoint position)
  {
    _logger.LogTrace("Processor-{Name}-{SeriesId}-{MeasurementId} -> Updating Position", _seriesExecuting.SeriesName, _seriesExecuting.SeriesId,
      _seriesExecuting.MeasurementId);

    // The Id is overwritten with the key's string form so that the stored record matches the key
    // used to save it.
    position.Id = _positionPrimaryKey.ToString();
    return _position.SetLastPositionAsync(_positionPrimaryKey, position);
  }


  /// <summary>
  /// Reads the first record of the measurement stream as its header. It returns false and logs an
  /// error when there is none, and StartAsync then stops.
  /// </summary>
  private async Task<bool> CreateFieldIndexIfRequiredAsync(Guid streamId)
  {
    var header = await _streamRepository.GetFirstRecordAsync<MeasurementHeader>(streamId).ConfigureAwait(false);
    if (header != null)
    {
      _fieldIndex = CreateFieldIndex(header);
      return true;
    }

    _logger.LogError("Error retrieving Header for Stream {StreamId}. Check if Stream exists", streamId);
    return false;
  }

  /// <summary>
  /// Single throws if a configured field id is missing from the header or appears more than once.
  /// Example: with FieldIds [pit, x, y, a], XIndex is 1 and XValueType is ValueTypes[1]. Attribute
  /// tuples hold (type, index, mapping) in AttributeFieldIds order.
  /// </summary>
  private MeasurementFieldIndex CreateFieldIndex(MeasurementHeader @event)
  {
    var xId = @event.FieldIds.Single(item => item == _seriesExecuting.XFieldId);
    var yId = @event.FieldIds.Single(item => item == _seriesExecuting.YFieldId);
    var pitId = @event.FieldIds.Single(item => item == _seriesExecuting.PointInTimeFieldId);

    var attributes = new List<Guid>();
    foreach (var id in _seriesExecuting.AttributeFieldIds) attributes.Add(@event.FieldIds.Single(item => item == id));

    var typesAndIndexes = new List<Tuple<MeasurementValueType, int, IDictionary<string, int>>>();
    foreach (var attr in attributes)
    {
      var index = @event.FieldIds.IndexOf(attr);
      var dict = GetMapping(@event, attr);
      typesAndIndexes.Add(new Tuple<MeasurementValueType, int, IDictionary<string, int>>(@event.ValueTypes[index], index, dict));
    }

    return new MeasurementFieldIndex
    {
      MeasurementId = @event.StreamId,
      XIndex = @event.FieldIds.IndexOf(xId),
      YIndex = @event.FieldIds.IndexOf(yId),
      PitIndex = @event.FieldIds.IndexOf(pitId),
      XValueType = @event.ValueTypes[@event.FieldIds.IndexOf(xId)],
      YValueType = @event.ValueTypes[@event.FieldIds.IndexOf(yId)],
      XStringIntegerMapping = GetMapping(@event, xId),
      YStringIntegerMapping = GetMapping(@event, yId),
      AttributeTypesAndIndexes = typesAndIndexes
    };

    // A field without a mapping gets an empty dictionary rather than null.
    static Dictionary<string, int> GetMapping(MeasurementHeader @event, Guid fieldId)
    {
      if (@event.StringIntegerMapping.ContainsKey(fieldId)) return @event.StringIntegerMapping[fieldId];
      return new Dictionary<string, int>();
    }
  }

  /// <summary>
  /// The field index is built from the stored header before the subscription starts, so catch-up
  /// points can be mapped even when no header event is replayed. Catch-up resumes from the last
  /// saved position, and each event is passed to HandleAsync. The subscription is kept so that
  /// Stop, ResetAsync and Dispose can end it.
  /// </summary>
  public async Task StartAsync()
  {
    IsTransferring = true;
    if (!await CreateFieldIndexIfRequiredAsync(_seriesExecuting.MeasurementId).ConfigureAwait(false))
    {
      Stop();
      return;
    }

    _logger.LogInformation("Processor-{Name}-{SeriesId}-{MeasurementId} -> Starting", _seriesExecuting.SeriesName, _seriesExecuting.SeriesId,
      _seriesExecuting.MeasurementId);

    var wrapper = new ObservableWrapperStreamCatchupSubscriptionHandler(_catchup, _position.GetLastPosition(_positionPrimaryKey),
      _seriesExecuting.MeasurementId, $"Series Execution for Measurement {_seriesExecuting.MeasurementId}");

    _wrapperDisposable = wrapper.SelectTryAsync(HandleAsync, "handle catchup event").SubscribeResult(_logger);
  }

  /// <summary>
  /// For a data batch, headers are handled first so that _fieldIndex is current before
  /// HandleSaveAsync maps the points. Live handling then runs before the footer closes the chunks.
  /// Unknown event types are ignored.
  /// </summary>
  private async Task HandleAsync(ICatchupEvent singleEvent)
  {
    switch (singleEvent)
    {
      case DataCatchupEvent dataCatchupEvent:
      {
        var payload = dataCatchupEvent.Data.Select(j => j.StreamEvent).ToList();

        await HandleMeasurementHeaderAsync(payload).ConfigureAwait(false);
        await HandleSaveAsync(dataCatchupEvent).ConfigureAwait(false);

        if (payload.OfType<MeasurementFooter>().Any())
        {
          await HandleLiveAsync().ConfigureAwait(false);
          await HandleMeasurementFooterAsync().ConfigureAwait(false);
        }

        break;
      }
      case PositionCatchupEvent positionCatchupEvent:
        await HandlePositionAsync(positionCatchupEvent.SavePoint).ConfigureAwait(false);
        break;
      case TransferringCatchupEvent catchupEvent:
        await HandleTransferringAsync(catchupEvent.Percent).ConfigureAwait(false);
        break;
      case LiveCatchupEvent:
        await HandleLiveAsync().ConfigureAwait(false);
        break;
      case CheckFooterCatchupEvent checkFooterCatchupEvent:
        await HandleCheckFooterAsync(checkFooterCatchupEvent).ConfigureAwait(false);
        break;
    }
  }

  private async Task HandleTransferringAsync(double percent)
  {
    if (_config.SeriesTransferProgressCallback != null) await _config.SeriesTransferProgressCallback.Invoke(_seriesExecuting, percent).ConfigureAwait(false);
  }

  /// <summary>
  /// Chunks are closed only if at least one was written; cancelling the token ends any pending
  /// live-channel writes.
  /// </summary>
  private async Task HandleMeasurementFooterAsync()
  {
    IsMeasurementFinished = true;
    _logger.LogTrace("Processor-{Name}-{SeriesId}-{MeasurementId} -> Got MeasurementFooter", _seriesExecuting.SeriesName, _seriesExecuting.SeriesId,
      _seriesExecuting.MeasurementId);
    if (_lastWrittenChunkId > 0) await HandleFinishByFooterAsync().ConfigureAwait(false);
    _liveTokenSource.Cancel();
  }

  /// <summary>
  /// A header inside the data replaces the field index, and the creation callback runs once for
  /// each header.
  /// </summary>
  private async Task HandleMeasurementHeaderAsync(List<IStreamEvent> payload)
  {
    foreach (var e in payload.OfType<MeasurementHeader>())
    {
      _fieldIndex = CreateFieldIndex(e);
      await _config.SeriesCreationStartedCallback(_seriesExecuting).ConfigureAwait(false);
    }
  }

  /// <summary>
  /// Only flags the measurement as finished and cancels live writes; it neither closes chunks nor
  /// invokes any callback.
  /// </summary>
  private Task HandleCheckFooterAsync(CheckFooterCatchupEvent checkFooterCatchupEvent)
  {
    if (checkFooterCatchupEvent.Position.StreamEvent is MeasurementFooter)
    {
      IsMeasurementFinished = true;
      _logger.LogDebug("Processor-{Name}-{SeriesId}-{MeasurementId} -> Got Measurement Footer, set LiveStream Cancellation..", _seriesExecuting.SeriesName,
        _seriesExecuting.SeriesId,
        _seriesExecuting.MeasurementId);
      _liveTokenSource.Cancel();
    }

    return Task.CompletedTask;
  }


  /// <summary>
  /// Keeps only value lists marked ShouldBeSaved and maps each one through the field index. For
  /// example, a batch of 3 lists with 2 marked becomes a queue of 2 points. An empty result returns
  /// before the writer is called, and a returned id of -1 leaves _lastWrittenChunkId unchanged.
  /// </summary>
  private async Task HandleSaveAsync(DataCatchupEvent dataCatchupEvent)
  {
    var pairs = dataCatchupEvent.Data
      .Where(j => j.StreamEvent is MeasurementValueList m && m.ShouldBeSaved)
      .Select(j => new { Id = j.StreamEvent.EventId, Item = _fieldIndex.GetDataPoint((MeasurementValueList)j.StreamEvent), j.PositionSavePoint.Position })
      .ToList();

    if (!pairs.Any()) return;

    _logger.LogTrace("{Name}-{SeriesId}-{MeasurementId}: Points to write:{Count}, first:{PitFirst} last:{PitLast}", _seriesExecuting.SeriesName, _seriesExecuting.SeriesId,
      _seriesExecuting.MeasurementId, pairs.Count, pairs.First().Item.PointInTime, pairs.Last().Item.PointInTime);

    var queue = new Queue<SeriesData>(pairs.Select(data => data.Item));

    var chunkId = await _writer
      .AppendAsync(_seriesExecuting.SeriesId, _seriesExecuting.MeasurementId, _fieldIndex!.XValueType, _fieldIndex.YValueType, queue)
      .ConfigureAwait(false);

    if (chunkId != -1) _lastWrittenChunkId = chunkId;
  }

  private async Task HandleFinishByFooterAsync()
  {
    // The result is passed unchanged to the finished callback.
    var partly = await _writer.CloseChunksAsync(_lastWrittenChunkId, _seriesExecuting.SeriesId, _seriesExecuting.MeasurementId, true,
      _seriesExecuting.AttributeFieldIds).ConfigureAwait(false);
    await _config.ProcessFinishedCallback(_seriesExecuting, partly).ConfigureAwait(false);
  }

  #endregion

  /// <summary>
  /// The subscription is ended first so that no events are written while data is removed. The
  /// position is then reset so catch-up replays from the start, and the written chunks are deleted.
  /// StartAsync then rebuilds the index and subscribes again.
  /// </summary>
  public async Task ResetAsync()
  {
    _wrapperDisposable?.Dispose();
    _wrapperDisposable = null;
    await _position.ResetPositionAsync(_positionPrimaryKey).ConfigureAwait(false);
    await _writer.DeleteAsync(_seriesExecuting.SeriesId, _seriesExecuting.MeasurementId).ConfigureAwait(false);
    await StartAsync().ConfigureAwait(false);
  }

  public void Stop()
  {
    _logger.LogInformation("Processor-{Name}-{SeriesId}-{MeasurementId} -> Stopping", _seriesExecuting.SeriesName, _seriesExecuting.SeriesId,
      _seriesExecuting.MeasurementId);

    // The catch-up subscription is ended here. Dispose then also ends the live pipeline, which
    // completes the live channel.
    _wrapperDisposable?.Dispose();

    HasImportedAllEventStoreEvents = false;
    Dispose();
  }

  /// <summary>
  /// Entry point for live values; values that arrive before a header is known are dropped by the
  /// pipeline.
  /// </summary>
  public void HandleLiveValuesArrived(MeasurementValueList list)
  {
    _liveSubject.OnNext(list);
  }

  public void HandleLiveValuesCompleted()
  {
    _logger.LogTrace("Processor-{Name}-{SeriesId}-{MeasurementId} -> Setting Live Data to Completed", _seriesExecuting.SeriesName, _seriesExecuting.SeriesId,
      _seriesExecuting.MeasurementId);
    // Completion reaches both published subscribers; the channel subscriber's Finally then
    // completes LiveReader.
    _liveSubject.OnCompleted();
  }

  #region properties

  public Guid SeriesId => _seriesExecuting.SeriesId;
  public Guid MeasurementId => _seriesExecuting.MeasurementId;

  /// <summary>
  /// The time of the fist live measurement. If no live measurement has been processed, this value is TimeSpan.MaxValue
  /// </summary>
  public TimeSpan FirstLivePointInTime { get; private set; }

  /// <summary>
  /// True until the first live point replaces the sentinel.
  /// </summary>
  private bool NoLiveDataProcessed => FirstLivePointInTime == _livePointInitialTimeSpan;

  /// <summary>
  /// Reader for the live Data 
  /// </summary>
  public ChannelReader<SeriesData> LiveReader { get; private set; }


  /// <summary>
  /// Set to true by HandleLiveAsync and reset to false by Stop.
  /// </summary>
  public bool HasImportedAllEventStoreEvents { get; private set; }
  public bool IsMeasurementFinished { get; private set; }

  #endregion
}
