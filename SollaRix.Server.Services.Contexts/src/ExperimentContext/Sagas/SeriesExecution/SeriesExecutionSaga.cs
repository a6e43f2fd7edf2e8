using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.Graph;
using SollaRix.Server.Contract.Notification.Internal;
using SollaRix.Server.Contract.Notification.Internal.Stream;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.Graph;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Events;
using MediatR;
using Microsoft.Extensions.Logging;
using INotification = SollaRix.Server.Contract.Notification.SignalR.INotification;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SeriesExecution
{
    /// <summary>
    /// Serves as the saga over graph, script, execution and field-list events, as the registry that
    /// hands out processors by series and measurement, as the MediatR handler for
    /// MeasurementClosed, and as the provider of the live-value channel writer.
    /// </summary>
    public class SeriesExecutionSaga
        : SagaBase,
          ISeriesExecutionRegistry,
          INotificationHandler<MeasurementClosed>,
          ILiveValuesChannelProvider
    {
        /// <summary>
        /// Collects disposables released in DisposeAsync; the processor subject is added to it in
        /// the constructor.
        /// </summary>
        private readonly CompositeDisposable _disposable = new();
        private readonly IReadModelReader<ProcessSeriesExecuting> _executeReader;
        private readonly IReadModelWriter<ProcessSeriesExecuting> _executeWriter;
        /// <summary>
        /// Semaphore with a single slot; in this class only Handle(MeasurementClosed) takes it, so
        /// two closings are never processed at the same time.
        /// </summary>
        private readonly SemaphoreSlim _isAvailable = new(1, 1);
        private readonly IReadModelReader<PointInTimeField> _pointInTimeReader;
        private readonly IReadModelWriter<PointInTimeField> _pointInTimeWriter;
        private readonly IReadModelReader<ProcessedMeasurement> _processedMeasurementsReader;
        private readonly IReadModelWriter<ProcessedMeasurement> _processedMeasurementsWriter;
        private readonly IFactory<SeriesExecutionProcessor, SeriesExecutionProcessorConfig> _processorFactory;
        /// <summary>
        /// Each processor that is successfully added to _processors, by registration or by a
        /// rebuild, is pushed to this subject.
        /// </summary>
        private readonly Subject<SeriesExecutionProcessor> _processorObservables = new();
        /// <summary>
        /// Registry of live processors keyed by the ResponseId of their ProcessSeriesExecuting
        /// record. The background live-value loop reads it while handlers add and remove entries,
        /// so all access goes through the concurrent dictionary's own methods.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, SeriesExecutionProcessor> _processors = new();
        /// <summary>
        /// Invoked once per SeriesDeleted event to obtain a writer that removes the stored chunk
        /// data of a series and measurement pair.
        /// </summary>
        private readonly Func<IStreamChunkWriter> _seriesWriterFactory;
        private readonly IReadModelReader<ProcessSeriesWaiting> _waitingReader;
        private readonly IReadModelWriter<ProcessSeriesWaiting> _waitingWriter;
        private readonly INotification _notification;
        /// <summary>
        /// Token handed both to the StartNew call that launches the live-value loop and to that
        /// loop's WaitToReadAsync.
        /// </summary>
        private readonly CancellationToken _liveValueReadToken = new CancellationTokenSource().Token;
        /// <summary>
        /// Buffer between live-value producers (through GetWriter) and the single reader loop; its
        /// limits are set in the constructor.
        /// </summary>
        private readonly Channel<MeasurementValueList> _incomingValueListChannel;
        /// <summary>
        /// Set on the first DisposeAsync so the composite disposable is released only once.
        /// </summary>
        private bool _disposedValue;

        public SeriesExecutionSaga(
            ILogger<SeriesExecutionSaga> logger,
            IFactory<SeriesExecutionProcessor, SeriesExecutionProcessorConfig> processorFactory,
            Func<IStreamChunkWriter> seriesWriterFactory,
            IReadModelWriter<ProcessSeriesExecuting> executeWriter,
            IReadModelReader<ProcessSeriesExecuting> executeReader,
            IReadModelWriter<ProcessSeriesWaiting> waitingWriter,
            IReadModelReader<ProcessSeriesWaiting> waitingReader,
            IReadModelReader<ProcessedMeasurement> processedMeasurementsReader,
            IReadModelWriter<ProcessedMeasurement> processedMeasurementsWriter,
            IReadModelReader<PointInTimeField> pointInTimeReader,
            IReadModelWriter<PointInTimeField> pointInTimeWriter,
            ICatchupSubscriptionHandler subscription,
            IAggregatePositionRepository<SeriesExecutionSaga> position,
            IMediator mediator,
            SagaSettings settings,
            INotification notification)
            : base(subscription, logger, mediator, settings)
        {
            _pointInTimeWriter = pointInTimeWriter;
            _processorFactory = processorFactory;
            _seriesWriterFactory = seriesWriterFactory;
            _executeWriter = executeWriter;
            _executeReader = executeReader;
            _waitingWriter = waitingWriter;
            _waitingReader = waitingReader;
            _processedMeasurementsReader = processedMeasurementsReader;
            _processedMeasurementsWriter = processedMeasurementsWriter;
            _pointInTimeReader = pointInTimeReader;
            _notification = notification;

            // Unique index on SeriesId then MeasurementId, both ascending, so the execution store
            // keeps at most one record per series and measurement pair.
            _executeWriter.CreateIndex(new IndexOptions<ProcessSeriesExecuting>("1",
                                                                                new List<IndexField<ProcessSeriesExecuting>>()
                                                                                {
                                                                                    new IndexField<ProcessSeriesExecuting>
                                                                                    {
                                                                                        Direction = IndexDirection.Ascending,
                                                                                        Expression = item => item.SeriesId
                                                                                    },
                                                                                    new IndexField<ProcessSeriesExecuting>
                                                                                    {
                                                                                        Direction = IndexDirection.Ascending,
                                                                                        Expression = item => item.MeasurementId
                                                                                    }
                                                                                })
                                       {
                                           IsSparse = true,
                                           IsUnique = true
                                       });

            // Hands the base class the position repository and a ProjectionSettings that lists six
            // aggregate types together with this saga's type.
            Register<SeriesExecutionSaga>(position,
                new ProjectionSettings(new List<Type>
                {
                    typeof(GraphAggregate),
                    typeof(GraphColumnAggregate),
                    typeof(ScriptAggregate),
                    typeof(ExperimentExecutionAggregate),
                    typeof(ExperimentExecutionChannelAggregate),
                    typeof(FieldListAggregate)
                }, typeof(SeriesExecutionSaga)));

            // Graph-side events come first, then execution and field-list events, then the rebuild
            // trigger; each is routed to the matching private HandleAsync overload below.
            subscription.RegisterEventHandler<SeriesDeleted>(HandleAsync);
            subscription.RegisterEventHandler<SeriesCreated>(HandleAsync);
            subscription.RegisterEventHandler<MeasurementToCellAdded>(HandleAsync);
            subscription.RegisterEventHandler<SeriesDefinitionCompleted>(HandleAsync);

            subscription.RegisterEventHandler<ExecutionDeleted>(HandleAsync);
            subscription.RegisterEventHandler<FieldCreated>(HandleAsync);
            subscription.RegisterEventHandler<FieldListCreated>(HandleAsync);

            subscription.RegisterEventHandler<AllSeriesRebuildTriggered>(HandleAsync);

            // Ties the subject's lifetime to _disposable, so DisposeAsync also disposes the
            // subject.
            _processorObservables.DisposeWith(_disposable);

            // Holds up to 10000 value lists. When the buffer is full, DropOldest discards the
            // oldest queued list, so writers never wait; several writers are allowed, but only the
            // loop started below reads.
            _incomingValueListChannel = Channel.CreateBounded<MeasurementValueList>(new BoundedChannelOptions(10000)
                                                                                    {
                                                                                        SingleWriter = false,
                                                                                        SingleReader = true,
                                                                                        FullMode = BoundedChannelFullMode.DropOldest
                                                                                    });
            // Starts the live-value loop on the default scheduler as a long-running task; the
            // constructor does not wait for it.
            Task.Factory
                .StartNew(StartReadingLiveValuesAsync, _liveValueReadToken, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        #region Internal Notification Handling

        /// <summary>
        /// Waits for the semaphore, using the caller's token, before scanning the registry, so a
        /// cancelled wait throws before any processor is touched.
        /// </summary>
        public async Task Handle(MeasurementClosed notification, CancellationToken cancellationToken)
        {
            await _isAvailable.WaitAsync(cancellationToken).ConfigureAwait(false);

            try
            {
                // The footer's StreamId is compared with each processor's MeasurementId, so every
                // series drawn from the closed measurement is told that its live values are
                // complete.
                foreach (var processor in _processors.Values.Where(p => p.MeasurementId == notification.Footer.StreamId))
                {
                    processor.HandleLiveValuesCompleted();
                }
            }
            catch (Exception exception)
            {
                // Errors are logged and swallowed so the MediatR pipeline goes on; the finally
                // block still frees the semaphore slot.
                Logger.LogError(exception, "Error in Handling MeasurementFooter");
            }
            finally
            {
                _isAvailable.Release();
            }
        }

        /// <summary>
        /// Scans all processors for the series and measurement pair; SingleOrDefault yields null
        /// when none matches and throws if more than one does.
        /// </summary>
        public ISeriesExecutionProcessor GetProcessor(Guid seriesId, Guid measurementId)
        {
            return _processors.Values.SingleOrDefault(item => item.SeriesId == seriesId && item.MeasurementId == measurementId);
        }

        #endregion

        #region SignalR Handling

        /// <summary>
        /// Rebuilds every execution record of the experiment named by the event's AggregateId,
        /// reusing a registered processor where one exists and creating one otherwise.
        /// </summary>
        private async Task HandleAsync(AllSeriesRebuildTriggered @event)
        {
            var list = _executeReader.Get().Where(item => item.ExperimentId == @event.AggregateId);
            foreach (var series in list)
            {
                // IsProcessed is cleared and saved first, so if the service stops before the
                // rebuild ends, AllReadmodelsLiveAsync picks the record up again at the next
                // start.
                series.IsProcessed = false;
                await _executeWriter.UpsertAsync(series).ConfigureAwait(false);            
                Logger.LogTrace("Rebuilding Series. SeriesId:{SeriesId}, MeasurementId: {MeasurementId}", series.SeriesId, series.MeasurementId);
                // A processor already registered under this ResponseId is reset in place instead
                // of being replaced.
                if (_processors.ContainsKey(series.ResponseId))

                { 
                    await _processors[series.ResponseId].ResetAsync().ConfigureAwait(false);
                }
                else
                {
                    // Same callback wiring as RegisterSeriesAsync, so rebuilt processors report
                    // through the same paths.
                    var config = new SeriesExecutionProcessorConfig
                                              {
                                                  SeriesExecuting = series,
                                                  SeriesReadyForStreamerCallback = SeriesReadyForStreamerCallbackAsync,
                                                  SeriesCreationStartedCallback = SeriesCreationStartedCallbackAsync,
                                                  SeriesTransferProgressCallback = SeriesTransferProgressCallbackAsync,
                                                  ProcessFinishedCallback = ProcessFinishedCallbackAsync
                                              };

                    var processor = _processorFactory.Create(config);

                    // A newly added processor gets ResetAsync rather than StartAsync and is then
                    // published; if another processor took the key first, the new one is dropped
                    // and only an error is logged.
                    if(_processors.TryAdd(series.ResponseId, processor))
                    {
                        await processor.ResetAsync().ConfigureAwait(false);
                        _processorObservables.OnNext(processor);
                    }
                    else
                    {
                        Logger.LogError("Cannot Add SeriesExecution Processor to Registry. SeriesId:{SeriesId}, MeasurementId: {MeasurementId}", series.SeriesId, series.MeasurementId);
                    }
                }             
                Logger.LogTrace("Rebuilding Series Triggered. SeriesId:{SeriesId}, MeasurementId: {MeasurementId}", series.SeriesId, series.MeasurementId);
            }
        }

        /// <summary>
        /// Disposes the composite (and with it the subject) only on the first call with disposing
        /// set, then always defers to the base implementation.
        /// </summary>
        protected override async ValueTask DisposeAsync(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _disposable.Dispose();
                }

                _disposedValue = true;
            }

            await base.DisposeAsync(disposing).ConfigureAwait(false);
        }

        /// <summary>
        /// Records a point-in-time field for a single field added to a field list; any non-Timespan
        /// field is ignored.
        /// </summary>
        private async Task HandleAsync(FieldCreated @event)
        {
            if (@event.FieldType != FieldType.Timespan) return;

            // Only a Timespan field named "t" counts. The new record has a fresh id, version 0,
            // the field list id taken from AggregateId, and the field's id.
            if (@event.Name == "t")
            {
                var container = new PointInTimeField(Guid.NewGuid(), 0L, @event.AggregateId, @event.FieldId);
                await _pointInTimeWriter.UpsertAsync(container)
                                        .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Applies the rule of the FieldCreated handler to every Timespan field named "t" in a new
        /// field list, writing one record for each such field.
        /// </summary>
        private async Task HandleAsync(FieldListCreated @event)
        {
            foreach (var f in @event.Fields.Where(f => f.FieldType == FieldType.Timespan))
            {
                if (f.Name == "t")
                {
                    var container = new PointInTimeField(Guid.NewGuid(), 0L, @event.AggregateId, f.FieldId);
                    await _pointInTimeWriter.UpsertAsync(container)
                                            .ConfigureAwait(false);
                }
            }
        }
        
        /// <summary>
        /// Removes the processed-measurement records of the deleted execution, so a later
        /// SeriesDefinitionCompleted no longer pairs series with those measurements; existing
        /// execution records are left alone here.
        /// </summary>
        private async Task HandleAsync(ExecutionDeleted @event)
        {
            var processedMeasurements = _processedMeasurementsReader.Get()
                                                                    .Where(item => item.ExperimentId == @event.AggregateId);
            foreach (var item in processedMeasurements)
            {
                await _processedMeasurementsWriter.DeleteAsync(item).ConfigureAwait(false);
            }
        }


        /// <summary>
        /// Pairs a newly added measurement with every series already waiting for its field list,
        /// experiment and composer, covering the case where the series was defined before the
        /// measurement arrived.
        /// </summary>
        private async Task HandleAsync(MeasurementToCellAdded @event)
        {
            // Log-file measurements get no processed-measurement record, so
            // SeriesDefinitionCompleted never pairs later series with them; the waiting-series
            // loop below still runs for them.
            if (!@event.IsLogfile)
            {
                var container = new ProcessedMeasurement(@event.MeasurementId, 0L)
                                {
                                    ExperimentId = @event.ExperimentExecutionId,
                                    ExperimentCellId = @event.AggregateId,
                                    CellTag = @event.CellTag,
                                    ComposerId = @event.ComposerId,
                                    FieldListId = @event.FieldListId
                                };
                await _processedMeasurementsWriter.UpsertAsync(container).ConfigureAwait(false);
            }

            // Materialised with ToList before the loop, so the upserts below run over a fixed
            // snapshot.
            var list = _waitingReader.Get()
                                     .Where(i => i.FieldListId == @event.FieldListId
                                                    && i.ExperimentId == @event.ExperimentExecutionId
                                                    && i.ComposerId == @event.ComposerId).ToList();
            foreach (var item in list)
            {
                // One record per matching waiting series, each with a fresh id. For example,
                // waiting series S1 and S2 on field list F, experiment E and composer C, plus new
                // measurement M, give records (S1, M) and (S2, M), with the series id taken from
                // the waiting record's ResponseId.
                var series = new ProcessSeriesExecuting(Guid.NewGuid(), 0L)
                             {
                 
                                 ExperimentCellId = @event.AggregateId,
                                 GraphId = item.GraphId,
                                 SeriesName = item.SeriesName,
                                 FieldListId = item.FieldListId,
                                 SeriesId = item.ResponseId,
                                 XFieldId = item.XFieldId,
                                 YFieldId = item.YFieldId,
                                 XAxisUnit = item.XAxisUnit,
                                 XAxisName = item.XAxisName,
                                 YAxisUnit = item.YAxisUnit,
                                 YAxisName = item.YAxisName,
                                 AttributeFieldIds = item.AttributeFieldIds,
                                 PlotType = item.PlotType,
                                 PointInTimeFieldId = item.PointInTimeFieldId,
                                 MeasurementId = @event.MeasurementId,
                                 ExperimentId = item.ExperimentId,
                                 HardwareDataReductionEnabled = true
                             };
                await _executeWriter.UpsertAsync(series).ConfigureAwait(false);
            
                // During a restore only the read model is written; AllReadmodelsLiveAsync later
                // starts processors for all records still unprocessed, so nothing is started
                // twice.
                if (!RestoreRunning)
                {
                    await RegisterSeriesAsync(series).ConfigureAwait(false);
                    
                }
            }
        }

        /// <summary>
        /// Stores the completed series as waiting and pairs it with every measurement already
        /// processed for the same experiment, composer and field list, covering the case where
        /// measurements arrived before the series.
        /// </summary>
        private async Task HandleAsync(SeriesDefinitionCompleted @event)
        {
            // Single requires exactly one point-in-time record for the field list; none or several
            // throws and stops the handler before anything is written.
            var pit = _pointInTimeReader.Get().Single(item => item.FieldListId == @event.FieldListId);

            var measurements = _processedMeasurementsReader.Get()
                                                           .Where(i => i.ExperimentId == @event.ExperimentId &&
                                                                       i.ComposerId == @event.ComposerId &&
                                                                       i.FieldListId == @event.FieldListId)
                                                           .ToList();

            // Looks for an existing waiting record matching series id, graph, experiment and
            // composer; SingleOrDefault throws if several match.
            var waitingSeries = _waitingReader.Get()
                                              .SingleOrDefault(item => item.ResponseId == @event.SeriesId 
                                                                       && item.GraphId == @event.AggregateId
                                                                       && item.ExperimentId == @event.ExperimentId
                                                                       && item.ComposerId == @event.ComposerId);
            // With no match, a full waiting record is built from the event, its version taken from
            // the event; otherwise only WaitingForMeasurement is cleared on the stored record and
            // it is saved again.
            if (waitingSeries is null)
            {
                var waiting = new ProcessSeriesWaiting(@event.SeriesId, @event.VersionNumber)
                              {
                                  SeriesName = @event.SeriesName,
                                  FieldListId = @event.FieldListId,
                                  GraphId = @event.AggregateId,
                                  AttributeFieldIds = @event.AttributeFields.Select(i => i.FieldId).ToList(),
                                  PlotType = ToPlotType(@event.PlotType),
                                  XFieldId = @event.XFieldId,
                                  YFieldId = @event.YFieldId,
                                  XAxisName = @event.XAxisName,
                                  XAxisUnit = @event.XAxisUnit,
                                  YAxisName = @event.YAxisName,
                                  YAxisUnit = @event.YAxisUnit,
                                  PointInTimeFieldId = pit.PointInTimeFieldId,
                                  ExperimentId = @event.ExperimentId,
                                  ComposerId = @event.ComposerId,
                                  WaitingForMeasurement = false
                              };
                await _waitingWriter.UpsertAsync(waiting).ConfigureAwait(false);
            }
            else
            {
                waitingSeries.WaitingForMeasurement = false;
                await _waitingWriter.UpsertAsync(waitingSeries).ConfigureAwait(false);
            }

            // For example, if measurements M1 and M2 were already processed for experiment E,
            // composer C and field list F, completing series S writes records (S, M1) and (S, M2)
            // and, outside a restore, starts two processors.
            foreach (var item in measurements)
            {
                var series = new ProcessSeriesExecuting(Guid.NewGuid(), 0L)
                             {
                                 ExperimentCellId = item.ExperimentCellId,
                                 GraphId = @event.AggregateId,
                                 SeriesName = @event.SeriesName,
                                 FieldListId = @event.FieldListId,
                                 SeriesId = @event.SeriesId,
                                 XFieldId = @event.XFieldId,
                                 YFieldId = @event.YFieldId,
                                 XAxisUnit = @event.XAxisUnit,
                                 XAxisName = @event.XAxisName,
                                 YAxisUnit = @event.YAxisUnit,
                                 YAxisName = @event.YAxisName,
                                 AttributeFieldIds = @event.AttributeFields.Select(i => i.FieldId).ToList(),
                                 PlotType = ToPlotType(@event.PlotType),
                                 PointInTimeFieldId = pit.PointInTimeFieldId,
                                 MeasurementId = item.ResponseId,
                                 ExperimentId = @event.ExperimentId,
                                 HardwareDataReductionEnabled = true
                             };
                await _executeWriter.UpsertAsync(series).ConfigureAwait(false);
                
                if (!RestoreRunning)
                {
                    await RegisterSeriesAsync(series).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Deletes the waiting record of the series and, for every execution of that series, its
        /// processor, stored chunks and execution record.
        /// </summary>
        private async Task HandleAsync(SeriesDeleted @event)
        {
            Logger.LogInformation("Deleting series {SeriesId} for all running or finished measurements inside the graph column", @event.SeriesId);

            // Single throws if there is no waiting record for the series id, in which case no
            // execution is touched.
            var waitingSeries = _waitingReader.Get().Single(item => item.ResponseId == @event.SeriesId);
            await _waitingWriter.DeleteAsync(waitingSeries).ConfigureAwait(false);

            // One chunk writer serves all executions of the deleted series.
            var seriesWriter = _seriesWriterFactory();
            var list = _executeReader.Get().Where(item => item.SeriesId == @event.SeriesId);
            foreach (var series in list)
            {
                // The processor is removed and stopped before its chunks and its execution record
                // are deleted.
                UnregisterSeries(series);
                await seriesWriter.DeleteAsync(series.SeriesId, series.MeasurementId).ConfigureAwait(false);
                await _executeWriter.DeleteAsync(series).ConfigureAwait(false);
                Logger.LogInformation("Saga-{SeriesId}-{MeasurementId} -> Deleted Execution", series.SeriesId, series.MeasurementId);
            }
        }
        
        /// <summary>
        /// Stores a waiting record keyed by the series id with the field-list, axis field and
        /// point-in-time ids; no execution records are created by this event.
        /// </summary>
        private Task HandleAsync(SeriesCreated @event)
        {
            // Same rule as in SeriesDefinitionCompleted: exactly one point-in-time record must
            // exist for the series' field list.
            var pit = _pointInTimeReader.Get().Single(item => item.FieldListId == @event.Series.FieldListId);

            var waiting = new ProcessSeriesWaiting(@event.SeriesId, @event.VersionNumber)
                          {
                              SeriesName = @event.Series.Name,
                              FieldListId = @event.Series.FieldListId,
                              GraphId = @event.AggregateId,
                              AttributeFieldIds = @event.Series.AttributeFields.Select(i => i.FieldId).ToList(),
                              PlotType = ToPlotType(@event.Series.PlotType),
                              XFieldId = @event.Series.XAxis.FieldId,
                              YFieldId = @event.Series.YAxis.FieldId,
                              PointInTimeFieldId = pit.PointInTimeFieldId
                          };
            return _waitingWriter.UpsertAsync(waiting);
        } 

        #endregion
        #region Catchup

        /// <summary>
        /// Runs once the read models are live and starts a processor for every execution record not
        /// yet marked processed, which includes those skipped while RestoreRunning was set.
        /// </summary>
        public override async Task AllReadmodelsLiveAsync()
        {
            try
            {
                // Materialised first so the count can be logged and registration works on a fixed
                // list.
                var seriesExecutions = _executeReader.Get().Where(item => item.IsProcessed == false).ToList();
                Logger.LogInformation("Got {Count} Series to start", seriesExecutions.Count);
                var counter = 1;
                foreach (var series in seriesExecutions)
                {
                    Logger.LogInformation("Series Number {Count}: Register Series for Experiment: {ExperimentId}, MeasurementId: {MeasurementId}, SeriesId: {SeriesId} ", counter, series.ExperimentId, series.MeasurementId, series.SeriesId);
                    await RegisterSeriesAsync(series).ConfigureAwait(false);
                    counter++;
                }
                // The base call runs only after every series is registered; an exception from a
                // registration jumps to the catch block, which logs it and skips this call.
                await base.AllReadmodelsLiveAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error in Setting all Readmodels live");
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Builds a processor for one execution record, adds it to the registry under the record's
        /// ResponseId, starts it, then publishes it.
        /// </summary>
        private async Task RegisterSeriesAsync(ProcessSeriesExecuting seriesExecuting)
        {
            
            var config = new SeriesExecutionProcessorConfig
                                      {
                                          SeriesExecuting = seriesExecuting,
                                          SeriesReadyForStreamerCallback = SeriesReadyForStreamerCallbackAsync,
                                          SeriesCreationStartedCallback = SeriesCreationStartedCallbackAsync,
                                          SeriesTransferProgressCallback = SeriesTransferProgressCallbackAsync,
                                          ProcessFinishedCallback = ProcessFinishedCallbackAsync
                                      };

            var processor = _processorFactory.Create(config);

            // TryAdd fails when a processor is already registered under this ResponseId; the
            // existing one stays and the new one is neither started nor published.
            if(_processors.TryAdd(seriesExecuting.ResponseId, processor))
            {
                Logger.LogInformation("Saga-{SeriesId}-{MeasurementId} -> Register Series Processor for {Name}, Processor count:{Count}", seriesExecuting.SeriesId, seriesExecuting.MeasurementId, seriesExecuting.SeriesName, _processors.Count);
                await processor.StartAsync().ConfigureAwait(false);
                _processorObservables.OnNext(processor);
            }
            else
            {
                Logger.LogError("Saga-{SeriesId}-{MeasurementId} -> Cannot Add SeriesExecution Processor to Registry", seriesExecuting.SeriesId, seriesExecuting.MeasurementId);
            }
        }

        /// <summary>
        /// Completion callback: marks the stored record processed so a later AllReadmodelsLiveAsync
        /// skips it, removes and stops its processor, and passes the success flag back unchanged.
        /// </summary>
        private async Task<bool> ProcessFinishedCallbackAsync(ProcessSeriesExecuting series, bool success)
        {
            // The stored record is read again by ResponseId rather than reusing the passed object;
            // Single throws if it no longer exists, for example after a SeriesDeleted removed it.
            var toUpdate = _executeReader.Get().Single(item => item.ResponseId == series.ResponseId);
            toUpdate.IsProcessed = true;
            UnregisterSeries(toUpdate);
            await _executeWriter.UpsertAsync(toUpdate).ConfigureAwait(false);
            return success;
        }

        /// <summary>
        /// Called when a processor's series can be streamed: flags the stored record with
        /// StreamingNotificationSent, then tells clients which series definition became available
        /// for which measurement, cell and graph.
        /// </summary>
        private async Task SeriesReadyForStreamerCallbackAsync(ProcessSeriesExecuting series)
        {
            Logger.LogInformation("Saga-{SeriesId}-{MeasurementId} -> SeriesProcessor signaled Series {Name} can now be streamed, now notify Client",series.SeriesId, series.MeasurementId, series.SeriesName);
            var toUpdate = _executeReader.Get().Single(item => item.ResponseId == series.ResponseId);
            toUpdate.StreamingNotificationSent = true;
            await _executeWriter.UpsertAsync(toUpdate).ConfigureAwait(false);

            // The message is built from the series object the processor passed in, not from the
            // record read back above.
            await _notification.NotifyAsync(new SeriesProcessorAddedMessage
                                            {
                                                ExperimentCellId = series.ExperimentCellId,
                                                SeriesDefinition = new SeriesDefinition
                                                                   {
                                                                       SeriesId = series.SeriesId,
                                                                       SeriesName = series.SeriesName,
                                                                       FieldListId = series.FieldListId,
                                                                       XFieldId = series.XFieldId,
                                                                       XAxisUnit = series.XAxisUnit,
                                                                       XAxisName = series.XAxisName,
                                                                       YFieldId = series.YFieldId,
                                                                       YAxisUnit = series.YAxisUnit,
                                                                       YAxisName = series.YAxisName,
                                                                       AttributeFieldIds = series.AttributeFieldIds,
                                                                       PlotType = series.PlotType
                                                                   },
                                                MeasurementId = series.MeasurementId,
                                                GraphId = series.GraphId
                                            })
                               .ConfigureAwait(false);
        }

        /// <summary>
        /// Only logs at trace level; no state changes.
        /// </summary>
        private Task SeriesCreationStartedCallbackAsync(ProcessSeriesExecuting series)
        {
            Logger.LogTrace("Saga-{SeriesId}-{MeasurementId} -> SeriesProcessor started creating Series {Name}", series.SeriesId, series.MeasurementId, series.SeriesName);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Forwards the processor's percentage to clients together with the cell, graph, series and
        /// measurement ids, so a client can tell which transfer is meant.
        /// </summary>
        private Task SeriesTransferProgressCallbackAsync(ProcessSeriesExecuting series, double percentage)
        {
            return _notification.NotifyAsync(new SeriesTransferProgressMessage
                                             {
                                                 ExperimentCellId = series.ExperimentCellId,
                                                 GraphId = series.GraphId,
                                                 SeriesId = series.SeriesId,
                                                 MeasurementId = series.MeasurementId,
                                                 Percentage = percentage
                                             });
        }

        /// <summary>
        /// Removes and stops the processor of an execution record; a record without a registered
        /// processor is ignored.
        /// </summary>
        private void UnregisterSeries(ProcessSeriesExecuting series)
        {
            if (!_processors.ContainsKey(series.ResponseId))
            {
                return;
            }

            // TryRemove can still fail if another thread removed the entry after the check above;
            // then nothing is stopped and an error is logged.
            if (_processors.TryRemove(series.ResponseId, out var processor))
            {
                processor.Stop();
                Logger.LogTrace("Saga-{SeriesId}-{MeasurementId} -> Stopped Series Processor", series.SeriesId, series.MeasurementId);
            }
            else
            {
                Logger.LogError("Saga-{SeriesId}-{MeasurementId} -> Cannot Remove Processor to Registry", series.SeriesId, series.MeasurementId);
            }
        }
        #endregion
        /// <summary>
        /// Producers write incoming value lists here; with DropOldest, a full buffer drops the
        /// oldest queued list instead of blocking the writer.
        /// </summary>
        public ChannelWriter<MeasurementValueList> GetWriter()
        {
           return _incomingValueListChannel.Writer;
        }

        /// <summary>
        /// Drains the channel and gives each value list to every processor whose MeasurementId
        /// equals the list's StreamId.
        /// </summary>
        private async Task StartReadingLiveValuesAsync()
        {
            try
            {
                var reader = _incomingValueListChannel.Reader;
                // WaitToReadAsync returns false once the writer is completed and the buffer is
                // empty, which ends the loop and logs that the reader finished.
                while (await reader.WaitToReadAsync(_liveValueReadToken)
                                   .ConfigureAwait(false))
                {
                    // Inner loop empties everything already buffered before waiting again.
                    while (reader.TryRead(out var readItem))
                    {
                        // Runs without the _isAvailable semaphore, reading the concurrent
                        // dictionary's current values.
                        foreach (var p in _processors.Values.Where(p => p.MeasurementId == readItem.StreamId))
                        {
                            // Each processor is guarded on its own, so one failing processor
                            // neither skips the others nor ends the loop.
                            try
                            {
                                p.HandleLiveValuesArrived(readItem);
                            }
                            catch (Exception exception)
                            {
                                Logger.LogError(exception, "Error Processing Live Data");
                            }
                        }
                    }
                }
                Logger.LogInformation("LiveValueReader finished");
            }
            catch (Exception ex)
            {
                // Any exception outside the per-processor guard, including cancellation of the
                // wait, ends the loop for good, and it is only logged.
                Logger.LogError(ex, "Error Processing Live Data");
            }
        }

        #region ToPlotType

        /// <summary>
        /// Maps the graph aggregate's plot type to the contract PlotType case by case; any value
        /// outside the four listed throws ArgumentOutOfRangeException, which aborts the calling
        /// handler.
        /// </summary>
        private PlotType ToPlotType(SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.PlotType plotType)
        {
            return plotType switch
            {
                SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.PlotType.Point => PlotType.Point,
                SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.PlotType.Line => PlotType.Line,
                SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.PlotType.PointAndLine => PlotType.PointAndLine,
                SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.PlotType.Auto => PlotType.Auto,
                _ => throw new ArgumentOutOfRangeException(nameof(plotType), plotType, null)
            };
        }

        #endregion
    }
}
