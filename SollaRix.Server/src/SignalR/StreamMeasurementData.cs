/*
 * Streams one measurement series to a client as StreamItem batches through a channel writer.
 * StartAsync first subscribes a buffering pipeline to the shared _dataItem subject and writes a
 * discard-marked handshake item. It then feeds the subject from the database alone, or from the
 * database plus a processor's live reader. It polls _isCompleting until StopAsync, the end of the
 * pipeline or cancellation sets it. Finally it completes the writer and disposes every
 * subscription collected in _disposable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk.Values;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.SignalR;

public class StreamMeasurementData : IDisposable
{
    private readonly SeriesStreamToClientConfig _config;

    /// <summary>
    /// Every source pushes into this subject, and its completion or error ends the buffer pipeline,
    /// whose Finally sets _isCompleting.
    /// </summary>
    private readonly Subject<SeriesDataItem> _dataItem = new();
    /// <summary>
    /// Holds the pipeline subscription and the source subscriptions; StartAsync disposes it in its
    /// finally block.
    /// </summary>
    private readonly CompositeDisposable _disposable = new();
    private readonly ILogger _logger;
    private readonly IStreamChunkReader _reader;
    private readonly ISeriesExecutionRegistry _registry;
    /// <summary>
    /// Polled by WaitForCompletionAsync; StopAsync, the pipeline's Finally and token cancellation
    /// all set it.
    /// </summary>
    private bool _isCompleting;

    public StreamMeasurementData(ILogger logger, ISeriesExecutionRegistry registry, IStreamChunkReader reader,
        SeriesStreamToClientConfig config)
    {
        _logger = logger;
        _registry = registry;
        _reader = reader;
        _config = config;
    }

#pragma warning disable 618
    public void Dispose()
    {
        _disposable?.Dispose();
    }
#pragma warning restore 618

    /// <summary>
    /// Only raises the flag; the polling loop notices it within about 100 ms, and StartAsync's
    /// finally then completes the channel and disposes.
    /// </summary>
    public Task StopAsync()
    {
        _isCompleting = true;
        return Task.CompletedTask;
    }

    public async Task StartAsync(ChannelWriter<StreamItem> channelWriter, CancellationToken token)
    {
        try
        {
            token.Register(() => _logger.LogTrace("{Client} => Token requested cancellation", _config.ClientId));

            // The pipeline must subscribe before any source pushes items, because a Subject does
            // not replay earlier values.
            DeclareStreamSubject(channelWriter, token);

            // Written before the sources start, so the handshake is always the first item in the
            // channel.
            await SendStreamEstablishedItemAsync(channelWriter, token).ConfigureAwait(false);

            InitStreamObservable(token);

            await WaitForCompletionAsync(token).ConfigureAwait(false);
        }
        catch (TaskCanceledException)
        {
            _logger.LogTrace("{Client} => {Name} Got TaskCanceledException obviously from cancelling stream",
                _config.ClientId, _config.SeriesName);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "{Client} => {Name} Channel Error", _config.ClientId, _config.SeriesName);
        }
        finally
        {
            // Tell to UI that the Stream is finished
            TryComplete(channelWriter);

            // Disposing here unsubscribes the sources as well, so nothing writes to the completed
            // writer later.
            Dispose();
        }
    }

    /// <summary>
    /// Reads every StreamItem and logs a warning whenever a point's PointInTime is earlier than the
    /// previous point's, even across item boundaries. The first point is compared with itself.
    /// </summary>
    private async Task CheckReaderAsync(ChannelReader<StreamItem> reader)
    {
        SeriesData lastIem = null;
        while (await reader.WaitToReadAsync().ConfigureAwait(false))
        {
            var item = await reader.ReadAsync().ConfigureAwait(false);

            foreach (var itemData in item.Data)
            {
                lastIem ??= itemData;

                if (itemData.PointInTime < lastIem.PointInTime)
                    _logger.LogWarning("INVALID POINT DETECTED. Last Point:{@LastPoint}, Current Point:{@CurrentPoint}", lastIem,
                        itemData.PointInTime);

                lastIem = itemData;
            }
        }
    }

    private void DeclareStreamSubject(ChannelWriter<StreamItem> channelWriter, CancellationToken token)
    {
        // Buffer emits a list when 1000 items arrive or one second passes, whichever comes first.
        // For example, 2500 items in one burst yield lists of 1000, 1000 and then 500 when the
        // timer fires. An idle second yields an empty list, which WhereTry drops. Catch turns an
        // error into an empty completion, so Finally runs on both error and completion.
        _dataItem
            .Buffer(TimeSpan.FromSeconds(1), 1000)
            .Catch((Exception e) =>
            {
                _logger.LogError(e, "Error loading Stream Items and writing them to the Channel for the UI");

                return Observable.Empty<IList<SeriesDataItem>>();
            })
            .Finally(() =>
            {
                _logger.LogInformation("{Client} => {Name} Completing Channel..", _config.ClientId, _config.SeriesName);
                _isCompleting = true;
            })
            .WhereTry(item => item.Any(), "WhereTry")
            .SelectResultAsync(async (dataItems) =>
            {
                await WriteToChannelAsync(channelWriter, dataItems, token).ConfigureAwait(false);
            }, "writing data to channel")
            .SubscribeResult(_logger)
            .DisposeWith(_disposable);
    }

    /// <summary>
    /// Writes one StreamItem per batch. IsLive comes from the batch's last item, so a batch of 3
    /// database items followed by 2 live items is sent as live. Write errors are logged and
    /// swallowed, so a failed batch is lost without ending the pipeline.
    /// </summary>
    private async Task WriteToChannelAsync(ChannelWriter<StreamItem> channelWriter, IList<SeriesDataItem> item,
        CancellationToken token)
    {
        try
        {
            var data = item.Select(x => x.Result).ToList();
            var sendLiveData = item.Last().IsLive;
            await channelWriter.WriteAsync(new StreamItem { Data = data, IsLive = sendLiveData }, token)
                .ConfigureAwait(false);
        }
        catch (TaskCanceledException)
        {
            _logger.LogTrace("{Client} => Got TaskCanceledException from cancelling stream", _config.ClientId);
        }
        catch (Exception t)
        {
            _logger.LogWarning(t, "{Client} => Error writing to Channel", _config.ClientId);
        }
    }

    private void TryComplete(ChannelWriter<StreamItem> channelWriter)
    {
        // TryComplete returns false if the writer was already completed.
        var wasSuccess = channelWriter.TryComplete();
        _logger.LogTrace("{Client} => TryComplete returned: {Completed}", _config.ClientId, wasSuccess);
    }

    /// <summary>
    /// Checks every 100 ms. If cancellation arrives between checks, the flag is set and the loop
    /// exits normally. If it arrives during the delay, Task.Delay throws into StartAsync's catch.
    /// </summary>
    private async Task WaitForCompletionAsync(CancellationToken token)
    {
        while (!_isCompleting)
            if (token.IsCancellationRequested)
                _isCompleting = true;
            else
                await Task.Delay(100, token).ConfigureAwait(false);

        _logger.LogInformation("{Client} => {Name} Pushing complete", _config.ClientId, _config.SeriesName);
    }

    private async Task SendStreamEstablishedItemAsync(ChannelWriter<StreamItem> channelWriter, CancellationToken token)
    {
        // Send stream established confirmation to the client. Because this is the only one item in the Stream with Discard
        // == true, then the client doesn't show this item!
        var firstItem = new SeriesData
        {
            PointInTime = TimeSpan.Zero,
            X = new TimeSpanSeriesDataValue { Value = new TimeSpan(0) },
            Y = new DoubleSeriesDataValue { Value = 0 }
        };

        // Uses the token, so a cancellation before start throws here and StartAsync skips the
        // source setup.
        await channelWriter.WriteAsync(new StreamItem
        {
            Data = new List<SeriesData> { firstItem },
            IsLive = false,
            Discard = true
        }, token).ConfigureAwait(false);
    }

    /// <summary>
    /// The processor is looked up by series and measurement id. Live data is wired in only when a
    /// processor exists and its measurement is not finished. Otherwise the database observable's
    /// completion completes _dataItem and ends the stream.
    /// </summary>
    private void InitStreamObservable(CancellationToken token)
    {
        var processor = _registry.GetProcessor(_config.SeriesId, _config.MeasurementId);
        if (processor != null)
        {
            _logger.LogInformation("{Client} => Series {Name} has a Processor. Database + Processor results",
                _config.ClientId, _config.SeriesName);

            // The processor has a stream object, declare it here
            Subject<SeriesData>? liveReaderSubject = null;

            // Only subscribe to the processor if measurement isnt finished
            if (!processor.IsMeasurementFinished)
                liveReaderSubject = new Subject<SeriesData>();

            var processorObservable = GetDbAndLiveDataObservable(processor, liveReaderSubject);

            // Forwards values, errors and completion into the shared subject.
            processorObservable
                .Subscribe(item => _dataItem.OnNext(item), exception => _dataItem.OnError(exception), () => _dataItem.OnCompleted() )
                .DisposeWith(_disposable);

            // The loop starts only after the merged observable is subscribed.
            if (liveReaderSubject != null) StartLiveReaderLoop(processor.LiveReader, liveReaderSubject, token);
        }
        else
        {
            _logger.LogInformation("{Client} => Series {Name} is NOT Finished but no Processor is found. Database results only",
                _config.ClientId, _config.SeriesName);

            var (_, databaseObservable) = GetDatabaseObservable();
            databaseObservable
                .Select(item => new SeriesDataItem { Result = item, IsLive = false })
                .Subscribe(item => _dataItem.OnNext(item), exception => _dataItem.OnError(exception), () => _dataItem.OnCompleted() )
                .DisposeWith(_disposable);
        }
    }

    /// <summary>
    ///     This method merges the data from the database and the live data from the processor. The result is a stream
    ///     with all the data that is relevant to the user. Where the database data is limited by the date of the live
    ///     stream
    /// </summary>
    private IObservable<SeriesDataItem> GetDbAndLiveDataObservable(ISeriesExecutionProcessor processor,
        Subject<SeriesData>? liveReaderSubject)
    {
        // A last point in time of zero ticks means the database returned no data.
        var (lastDbPointInTime, databaseObservable) = GetDatabaseObservable();
        var hasDbData = lastDbPointInTime.Ticks > 0;

        // Four cases: live without database data gives live only; live with database data gives
        // database then live; database without live gives database only; neither gives an empty
        // observable, which completes the stream at once.
        if (liveReaderSubject != null)
        {
            if (!hasDbData)
            {
                _logger.LogInformation("{Client} => {Name} Database is empty, returning Live only", _config.ClientId,
                    _config.SeriesName);

                return liveReaderSubject
                    .Select(item => new SeriesDataItem { Result = item, IsLive = true });
            }

            _logger.LogInformation("{Client} => {Name} Returning Database and Live data", _config.ClientId,
                _config.SeriesName);

            // Only live points after the last database point pass. With lastDbPointInTime 5 s, a
            // live point at 4.9 s is dropped and one at 5.1 s is sent.
            var liveDataObservable = liveReaderSubject
                .Where(item => item.PointInTime > lastDbPointInTime)
                .Select(item => new SeriesDataItem { Result = item, IsLive = true });

            // Concat subscribes to the live part only after the database observable completes.
            return databaseObservable
                .Where(item => item.PointInTime <= lastDbPointInTime)
                .Select(item => new SeriesDataItem { Result = item, IsLive = false })
                .Concat(liveDataObservable);
        }

        if (hasDbData)
        {
            _logger.LogInformation("{Client} => {Name} No Live data, returning Database only", _config.ClientId,
                _config.SeriesName);

            return databaseObservable
                .Select(item => new SeriesDataItem { Result = item, IsLive = false });
        }

        _logger.LogError("{Client} => {Name} Could not fetch Database nor live Data!", _config.ClientId,
            _config.SeriesName);

        return Observable.Empty<SeriesDataItem>();
    }

    /// <summary>
    /// Drains the processor's live channel into the subject. When that channel completes,
    /// WaitToReadAsync returns false and the continuation completes _dataItem. Because the
    /// continuation is passed the token, cancelling first prevents it from running.
    /// </summary>
    private void StartLiveReaderLoop(ChannelReader<SeriesData> liveReader, Subject<SeriesData> liveSubject,
        CancellationToken token)
    {
        // (IMPORTANT) please notice that live Task is started for All type series. This means all series have a Live Task, Pub and Sub. 
        Task.Run(async () =>
            {
                _logger.LogInformation("{Client} => {Name} Live Task started", _config.ClientId, _config.SeriesName);

                while (await liveReader.WaitToReadAsync(token).ConfigureAwait(false))
                    while (liveReader.TryRead(out var item))
                    {
                        _logger.LogTrace("{Client} => {Name} Read Live item pit:{Pit}", _config.ClientId,
                            _config.SeriesName, item.PointInTime);
                        liveSubject.OnNext(item);
                    }
            }, token)
            .ContinueWith(task =>
            {
                _logger.LogInformation(
                    "{Client} => {Name} Live Task finished, Task Status:{Status}, set Stream to completed",
                    _config.ClientId, _config.SeriesName, task.Status);
                _dataItem.OnCompleted();
            }, token);
    }

    /// <summary>
    /// GetSeriesData's first tuple element is discarded; the query starts at FromPointInTime and is
    /// capped at MaxDataPoints.
    /// </summary>
    private Tuple<TimeSpan, IObservable<SeriesData>> GetDatabaseObservable()
    {
        var (_, lastDbPointInTime, databaseObservable) = _reader.GetSeriesData(_config.SeriesId, _config.MeasurementId,
            _config.FromPointInTime, _config.MaxDataPoints);
        return new Tuple<TimeSpan, IObservable<SeriesData>>(lastDbPointInTime, databaseObservable);
    }

    #region Helpers

    // ReSharper disable once UnusedMember.Local
    private async Task WriteDummyDataToChannelAsync(ChannelWriter<StreamItem> channelWriter, CancellationToken token)
    {
        // Builds 499,999 points spaced 2000 ticks (0.2 ms) apart, starting 0.2 ms after 1 s. The
        // last point lies near 100.9998 s, and Y runs from 0.01 to 4999.99. All points are sent as
        // one unbuffered StreamItem.
        var dummyStartingTime = TimeSpan.FromMilliseconds(1000);
        var dummyData = new List<SeriesData>();

        for (var i = 1; i < 500000; i++)
            dummyData.Add(new SeriesData
            {
                X = new TimeSpanSeriesDataValue { Value = dummyStartingTime + TimeSpan.FromTicks(i * 2000) },
                Y = new DoubleSeriesDataValue { Value = i / 100.0 },
                PointInTime = dummyStartingTime + TimeSpan.FromTicks(i * 2000),
                Attributes = new List<ISeriesDataValue>()
            });

        // Send the dummy array of SeriesData
        await channelWriter.WriteAsync(new StreamItem { Data = dummyData, IsLive = false }, token)
            .ConfigureAwait(false);
    }

    #endregion
}
