/*
 * Routes live measurement data to one processor per running measurement, keyed by the
 * measurement's ResponseId. Catch-up subscription events create processors when a measurement is
 * added to a cell whose field list allows live data, and remove them when the measurement stops.
 * Each entry is persisted in a read model so that AllReadmodelsLiveAsync can rebuild the
 * processors after a restore. Value lists arrive through a bounded channel whose single background
 * reader passes them on. Closing footers arrive through MediatR. Both paths hold the same
 * semaphore, so a processor never gets a value list and a footer at the same time.
 */
using System.Collections.Concurrent;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.FieldLists;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Contract.Infrastructure.Streams.LiveData;
using SollaRix.Server.Contract.Infrastructure.Streams.LiveData.Data;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.Internal.Stream;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SeriesExecution;
using MediatR;
using Microsoft.Extensions.Logging;
using System.Threading.Channels;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentLiveData;

public class ExperimentLiveDataSaga : SagaBase, ILiveDataRegistry, INotificationHandler<MeasurementClosed>
    , ILiveValuesChannelProvider
{
    private readonly Func<ILogger<ExperimentLiveDataProcessor>> _loggerFactory;
    private readonly Func<IEnumerable<ILiveDataPublisher>> _liveDataPublishersFactory;
    private readonly IReadModelReader<ExperimentLiveDataInfo> _reader;
    private readonly IReadModelWriter<ExperimentLiveDataInfo> _writer;
    private readonly IReadModelReader<FieldList> _fieldListReader;
    /// <summary>
    /// Active processors keyed by ResponseId, which is the MeasurementId of the event that created
    /// them and the StreamId that value lists and footers are matched against.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, ExperimentLiveDataProcessor> _processors = new ConcurrentDictionary<Guid, ExperimentLiveDataProcessor>();
    private readonly Channel<MeasurementValueList> _incomingValueListChannel;
    /// <summary>
    /// Single-slot lock shared by the channel reader loop and the MeasurementClosed handler, so
    /// only one message reaches any processor at a time.
    /// </summary>
    private readonly SemaphoreSlim _isAvailable = new SemaphoreSlim(1, 1);
    private readonly CancellationToken _liveValueReadToken = new CancellationTokenSource().Token;

    public ExperimentLiveDataSaga(Func<ILogger<ExperimentLiveDataProcessor>> loggerFactory, 
        Func<IEnumerable<ILiveDataPublisher>> liveDataPublishersFactory, 
        
        IReadModelReader<ExperimentLiveDataInfo> reader,
        IReadModelWriter<ExperimentLiveDataInfo> writer,
        IReadModelReader<FieldList> fieldListReader,
        
        ICatchupSubscriptionHandler subscription, 
        IAggregatePositionRepository<ExperimentLiveDataSaga> position, 
        ILogger<ExperimentLiveDataSaga> logger, 
        IMediator mediator, 
        SagaSettings settings)
    : base(subscription, logger, mediator, settings)
    {
        _loggerFactory = loggerFactory;
        _liveDataPublishersFactory = liveDataPublishersFactory;
        _reader = reader; 
        _writer = writer;
        _fieldListReader = fieldListReader;
        
        Register(position, new ProjectionSettings(typeof(ExperimentExecutionChannelAggregate), typeof(ExperimentLiveDataSaga)));
            
        subscription.RegisterEventHandler<MeasurementToCellAdded>(HandleAsync);
        subscription.RegisterEventHandler<StateChangedMeasurementExecution>(HandleAsync);

        // Many producers may write, but only StartReadingLiveValuesAsync reads. Once 10000 lists
        // are queued, each new write drops the oldest queued list instead of blocking the writer.
        _incomingValueListChannel = Channel.CreateBounded<MeasurementValueList>(new BoundedChannelOptions(10000)
        {
            SingleWriter = false,
            SingleReader = true,
            FullMode = BoundedChannelFullMode.DropOldest
        });

        // The reader loop starts here on a long-running task, before any processor is registered.
        // Lists for a StreamId with no processor are read and dropped.
        _ = Task
        .Factory
        .StartNew(
            StartReadingLiveValuesAsync, 
            _liveValueReadToken, 
            TaskCreationOptions.LongRunning, 
            TaskScheduler.Default);
    }

    private async Task RegisterAndStartExecutionAsync(ExperimentLiveDataInfo execution)
    {
        // Each processor gets its own freshly created publisher list, so publishers are never
        // shared between measurements.
        var publishers = _liveDataPublishersFactory.Invoke().ToList();
            
        var processor =new ExperimentLiveDataProcessor(_loggerFactory.Invoke(), execution, publishers);

        // If a processor already exists for this ResponseId, the new one is logged as an error and
        // never started, and the existing one keeps running.
        if (_processors.TryAdd(execution.ResponseId, processor))
        {
            Logger.LogInformation("Adding ExperimentLiveDataProcessor: MeasurementId:{MeasurementId}, ComposerId:{ComposerId}, ExperimentCellId:{ExperimentCellId}, ExperimentId:{ExperimentId}, FieldListId:{FieldListId}",
                execution.ResponseId, 
                processor.LiveDataInfo.ComposerId, 
                processor.LiveDataInfo.ExperimentCellId, 
                processor.LiveDataInfo.ExperimentId, 
                processor.LiveDataInfo.FieldListId);
                
            await processor.StartAsync().ConfigureAwait(false);
        }
        else
        {
            Logger.LogError("Could not add Processor with ResponseId {ResponseId}", execution.ResponseId);
        }
    }

    private void UnregisterAndStopExecution(ExperimentLiveDataInfo execution)
    {
        // The ContainsKey check makes unknown ids a silent no-op. The error below is logged only
        // if the entry disappears between the check and TryRemove.
        if (!_processors.ContainsKey(execution.ResponseId))
        {
            return;
        }
            
        if (_processors.TryRemove(execution.ResponseId, out var removed))
        {
            removed.Stop();
        }
        else
        {
            Logger.LogError("Could not remove Processor with ResponseId {ResponseId}", execution.ResponseId);
        }
    }

    private async Task HandleAsync(StateChangedMeasurementExecution @event)
    {
        // Only transitions into the stopped state matter. Other state changes leave the processor
        // running.
        if (!@event.IsStopped)
        { return; }
        
        // SingleOrDefault throws if the read model holds more than one entry for this measurement.
        var item = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.MeasurementId);
        if (item != null)
        {
            UnregisterAndStopExecution(item);
            await _writer.DeleteAsync(item).ConfigureAwait(false);
        }
    }
        
    private async Task HandleAsync(MeasurementToCellAdded @event)
    {
        // Measurements whose field list is not found, or allows neither voltage/current nor
        // connection-matrix live data, get no processor.
        var fieldList = _fieldListReader.Get().SingleOrDefault(fl => fl.ResponseId == @event.FieldListId);
        if (fieldList == null)
        { return; }

        if (!fieldList.CanPublishLiveVoltageCurrentData 
            && !fieldList.CanPublishLiveConnectionMatrixData)
        { return; }

        // At most one processor per cell and composer pair, so a second measurement on the same
        // pair is ignored while the first is registered.
        if (_processors.Values.Select(processor => processor.LiveDataInfo)
            .Any(info => 
                info.ExperimentCellId == @event.AggregateId 
                && info.ComposerId == @event.ComposerId))
        { return; }
        
        var info = new ExperimentLiveDataInfo(@event.MeasurementId, 0, @event.AggregateId, @event.ComposerId, @event.FieldListId, @event.ExperimentExecutionId);

        await _writer.UpsertAsync(info).ConfigureAwait(false);
            
        // During restore the entry is only persisted. AllReadmodelsLiveAsync later starts a
        // processor for every persisted entry, which avoids starting processors for measurements
        // that a replayed stop event would delete again.
        if(!RestoreRunning)
        {
            await RegisterAndStartExecutionAsync(info).ConfigureAwait(false);
        }
    }
        
    public override async Task AllReadmodelsLiveAsync()
    {
        try
        {
            var liveExecutions = _reader.Get();
                
            // An exception from any entry ends the loop and skips the base call, and is only
            // logged.
            foreach (var execution in liveExecutions)
            {
                await RegisterAndStartExecutionAsync(execution).ConfigureAwait(false);
            }

            await base.AllReadmodelsLiveAsync().ConfigureAwait(false);
        }
        catch (Exception exception)
        {
            Logger.LogError(exception, "Error in AllReadmodelsLive ExperimentLiveDataSaga");
        }
    }

    public bool IsTypeSupported<T>()
    {
        // Only ConnectionMatrixLiveData is reported as supported, whatever publishers the
        // processors hold.
        if (typeof(T) == typeof(ConnectionMatrixLiveData))
        { return true; }

        return false;
    }

    public IPublisher<T>? GetPublisher<T>(Guid experimentId, Guid experimentCellId, Guid composerId) where T : ILiveDataPublishable
    {
        // Matches on experiment, cell and composer rather than ResponseId. Two matching processors
        // make SingleOrDefault throw.
        var processor = _processors.Values.SingleOrDefault(item =>
            item.LiveDataInfo.ExperimentId == experimentId &&
            item.LiveDataInfo.ExperimentCellId == experimentCellId &&
            item.LiveDataInfo.ComposerId == composerId);

        if (processor == null)
        { return null; }

        // Returns null when the processor has no publisher for T, and throws when it has several.
        return processor.Publishers.OfType<IPublisher<T>>().SingleOrDefault();
    }

    public async Task Handle(MeasurementClosed notification, CancellationToken cancellationToken)
    {
        // Waiting here keeps the footer from interleaving with a value list being handled by the
        // reader loop. A cancelled token throws before the lock is taken, so Release is not
        // reached.
        await _isAvailable.WaitAsync(cancellationToken).ConfigureAwait(false);
            
        try
        {
            // A footer for a stream with no processor is ignored.
            var processor = _processors.Values.SingleOrDefault(item => item.LiveDataInfo.ResponseId == notification.Footer.StreamId);
            processor?.HandleFooter(notification.Footer);
        }
        catch(Exception exception)
        {
            Logger.LogError(exception, "Error in Handling MeasurementClosed");
        }
        finally
        {
            _isAvailable.Release();
        }
    }

    public ChannelWriter<MeasurementValueList> GetWriter()
    {
        return _incomingValueListChannel.Writer;
    }

    private async Task StartReadingLiveValuesAsync()
    {
        try
        {
            var reader = _incomingValueListChannel.Reader;
        while (true)
        {
            // Drains every queued list without awaiting, taking and releasing the lock once per
            // list so that footers can get in between.
            while (reader.TryRead(out var readItem))
            {
                await _isAvailable.WaitAsync().ConfigureAwait(false);
                try
                {
                    var processor = _processors.Values
                        .SingleOrDefault(item => item.LiveDataInfo.ResponseId == readItem.StreamId);

                        // Exceptions from a processor are logged per list, so one bad list does
                        // not stop the loop.
                        processor?.HandleValueListArrivedMessage(readItem);
                    }
                catch (Exception exception)
                {
                    Logger.LogError(exception, "Error in Handling MeasurementValueList");
                }
                finally
                {
                    _isAvailable.Release();
                }
            }

            // WaitToReadAsync returns false only after the writer has been completed and the queue
            // is empty, which ends the loop. Cancellation throws instead and is logged by the
            // outer catch.
            if (!await reader.WaitToReadAsync(_liveValueReadToken).ConfigureAwait(false))
            {
                Logger.LogInformation("LiveValueReader finished");
                break;
            }
            }
        }
        catch (Exception exception)
        {
            Logger.LogError(exception, "Error Processing Live Data");
        }
    }
}
