/*
 * Maintains the ExperimentCellGrid read model: one document per experiment that lists every cell
 * with its cell group, device and channel names, graph columns and graphs. The constructor
 * registers the aggregate types this saga follows and one handler per event type. Most handlers
 * load a document, change it in memory, upsert it, and only then send SignalR notifications.
 * Several read models are kept together: running-script counters and channel/device names, which
 * ExperimentStarted reads to label cells. The import flags are instance fields, so they keep their
 * values from one event to the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Linq;
using System.Threading.Tasks;

using MediatR;

using Microsoft.Extensions.Logging;

using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGrids;

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;

using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.CellGrid;

using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentCellGrid.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentCellGrid.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentCellGrid.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Queries.Imports;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellGrids.ReadModels;
using SollaRix.Server.Services.Contexts.DeviceContext.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Queries;
using SollaRix.Server.Contract.Notification.Graph;
using INotification = SollaRix.Server.Contract.Notification.SignalR.INotification;
using ChannelCreated = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events.ChannelCreated;


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellGrids
{
    public partial class ExperimentCellGridSaga : SagaBase
    {
        /// <summary>
        /// Each read model has its own reader and writer pair. The grid document is created under
        /// the experiment's aggregate id and later loaded by the ExperimentId carried on graph
        /// events.
        /// </summary>
        private readonly IReadModelReader<ExperimentCellGrid> _reader;
        private readonly IReadModelWriter<ExperimentCellGrid> _writer;
        /// <summary>
        /// Per-experiment running-script record, seeded with a count of 0 when the experiment is
        /// created.
        /// </summary>
        private readonly IReadModelReader<ExperimentCellRunningScripts> _runningScriptsReader;
        private readonly IReadModelWriter<ExperimentCellRunningScripts> _runningScriptsWriter;
        private readonly IReadModelReader<ExperimentCellGridFieldList> _fieldListReader;
        private readonly IReadModelWriter<ExperimentCellGridFieldList> _fieldListWriter;
        /// <summary>
        /// Lookup from device id plus channel id to display names. ExperimentStarted needs exactly
        /// one entry for every cell's device and channel pair.
        /// </summary>
        private readonly IReadModelReader<ExperimentCellGridChannelDeviceName> _channelDeviceNameReader;
        private readonly IReadModelWriter<ExperimentCellGridChannelDeviceName> _channelDeviceNameWriter;
        private readonly INotification _notification;
        /// <summary>
        /// Both flags live on the saga instance rather than in a read model, so they keep their
        /// values only for the lifetime of this object.
        /// </summary>
        private bool _importStarted;
        private bool _importFinished;

        /// <summary>
        /// Command handler that deletes measurement logs, injected for handlers that clean up
        /// executions.
        /// </summary>
        private readonly IHandleCommand<DeleteMeasurementLog> _deleteMeasurementLogs;

        public ExperimentCellGridSaga(
            ILogger<ExperimentCellGridSaga> logger,
            IReadModelWriter<ExperimentCellGrid> writer,
            IReadModelReader<ExperimentCellGrid> reader,
            IReadModelReader<ExperimentCellRunningScripts> runningScriptsReader,
            IReadModelWriter<ExperimentCellRunningScripts> runningScriptsWriter,
            IReadModelReader<ExperimentCellGridChannelDeviceName> channelDeviceNameReader,
            IReadModelWriter<ExperimentCellGridChannelDeviceName> channelDeviceNameWriter,
            IReadModelReader<ExperimentCellGridFieldList> fieldListReader,
            IReadModelWriter<ExperimentCellGridFieldList> fieldListWriter,
            IHandleCommand<DeleteMeasurementLog> deleteMeasurementLogs,
            INotification notification,       
            ICatchupSubscriptionHandler subscription, 
            IAggregatePositionRepository<ExperimentCellGridSaga> position, IMediator mediator, SagaSettings settings)
            : base(subscription, logger, mediator, settings)

        {
            _writer = writer;
            _reader = reader;
            _runningScriptsReader = runningScriptsReader;
            _runningScriptsWriter = runningScriptsWriter;
            _channelDeviceNameReader = channelDeviceNameReader;
            _channelDeviceNameWriter = channelDeviceNameWriter;
            _fieldListReader = fieldListReader;
            _fieldListWriter = fieldListWriter;
            _deleteMeasurementLogs = deleteMeasurementLogs;
            _notification = notification;

            // Lists the aggregates whose events reach this saga, together with the position
            // repository for this saga type. An event type registered below only arrives if its
            // aggregate appears in this list.
            Register(position, new ProjectionSettings(new List<Type>()
            {
                typeof(ExperimentCellGridAggregate),
                typeof(ExperimentDefinitionAggregate),
                typeof(GraphAggregate),
                typeof(GraphColumnAggregate),
                typeof(ExperimentExecutionAggregate),
                typeof(ExperimentExecutionChannelAggregate),
                typeof(SystemContext.Aggregates.Imports.Aggregate.ImportAggregate),
                typeof(FieldListAggregate),
                typeof(ChannelAggregate),
                typeof(DeviceAggregate),
                typeof(DeviceSettingsAggregate)
            },
            typeof(ExperimentCellGridSaga)));

            // The subscription's not-processed hook is pointed at
            // GraphAndColumnVersionNumberUpdaterAsync, so events it flags that way go through that
            // method rather than the handlers registered below.
            subscription.NotProcessedCallback = GraphAndColumnVersionNumberUpdaterAsync;

            // ExperimentCreated only seeds the running-script record. The grid document itself is
            // built later, when ExperimentStarted arrives.
            subscription.RegisterEventHandler<ExperimentStarted>(HandleAsync);
            subscription.RegisterEventHandler<ExperimentCreated>(HandleAsync);

            subscription.RegisterEventHandler<GraphAdded>(HandleAsync);
            subscription.RegisterEventHandler<GraphPositionInListChanged>(HandleAsync);
            subscription.RegisterEventHandler<GraphLayoutChanged>(HandleAsync);
            // GraphRenamed here, and SeriesDeleted below, are bound to a Handle overload rather
            // than HandleAsync.
            subscription.RegisterEventHandler<GraphRenamed>(Handle); 
            subscription.RegisterEventHandler<GraphDeleted>(HandleAsync); 


            subscription.RegisterEventHandler<SeriesCreated>(HandleAsync); 
            subscription.RegisterEventHandler<SeriesColorChanged>(HandleAsync); 
            subscription.RegisterEventHandler<SeriesPlotTypeChanged>(HandleAsync); 
            subscription.RegisterEventHandler<SeriesNameChanged>(HandleAsync);
            subscription.RegisterEventHandler<SeriesDeleted>(Handle);
            subscription.RegisterEventHandler<SeriesDefinitionCompleted>(HandleAsync); 
            
            subscription.RegisterEventHandler<GraphSettingsApplied>(HandleAsync);


            // Execution progress and state events update the per-cell execution data in the grid
            // document.
            subscription.RegisterEventHandler<MeasurementToCellAdded>(HandleAsync);
            subscription.RegisterEventHandler<ScriptPercentageChanged>(HandleAsync);
            subscription.RegisterEventHandler<StateChangedCellExecution>(HandleAsync);
            subscription.RegisterEventHandler<StateChangedScriptExecution>(HandleAsync);
            
            subscription.RegisterEventHandler<ExperimentCellGridSettingsChanged>(HandleAsync);
            
            subscription.RegisterEventHandler<ExperimentDeleted>(HandleAsync);
            
            subscription.RegisterEventHandler<ExecutionDeleted>(HandleAsync);

            // Import start and finish events drive the import flags that the graph handlers check
            // before touching documents.
            subscription.RegisterEventHandler<ImportStarted>(HandleAsync);
            subscription.RegisterEventHandler<ImportFinished>(HandleAsync);

            // Field list events keep the field list read model in step with its aggregate.
            subscription.RegisterEventHandler<FieldListCreated>(HandleAsync);
            subscription.RegisterEventHandler<FieldListDeleted>(HandleAsync);
            subscription.RegisterEventHandler<FieldListRenamed>(HandleAsync);
            subscription.RegisterEventHandler<FieldListTypeChanged>(HandleAsync);
            subscription.RegisterEventHandler<FieldCreated>(HandleAsync);
            subscription.RegisterEventHandler<FieldRenamed>(HandleAsync);
            subscription.RegisterEventHandler<FieldUnitChanged>(HandleAsync);
            subscription.RegisterEventHandler<FieldDeleted>(HandleAsync);
            subscription.RegisterEventHandler<FieldValueTypeChanged>(HandleAsync);
            subscription.RegisterEventHandler<StringFieldMapperAdded>(HandleAsync);
            subscription.RegisterEventHandler<StringFieldMapperChanged>(HandleAsync);

            // Channel and device events keep the name lookup current, so that cells created on a
            // later ExperimentStarted get the right names.
            subscription.RegisterEventHandler<ChannelCreated>(HandleAsync);
            subscription.RegisterEventHandler<DeviceDeleted>(HandleAsync);
            subscription.RegisterEventHandler<ChannelRenamed>(HandleAsync);
            subscription.RegisterEventHandler<ChannelUnavailable>(HandleAsync);
            subscription.RegisterEventHandler<DeviceNameChanged>(HandleAsync);
            subscription.RegisterEventHandler<ChannelAvailable>(HandleAsync);
        }

        /// <summary>
        /// Builds a new document from the started experiment and flattens every cell group into one
        /// list of CellGrid entries. For example, 2 groups with 3 cells each give 6 entries, each
        /// tagged with its group id and name.
        /// </summary>
        private Task HandleAsync(ExperimentStarted @event)
        {
            ExperimentCellGrid grid = CreateDocument(@event.AggregateId);
            foreach (CellGroup cellGroup in @event.CellGroups)
            {
                foreach (Cell cell in cellGroup.Cells)
                {
                    // Single throws when the lookup has no entry for this device and channel pair,
                    // or more than one. In either case the handler fails before anything is
                    // written. The whole lookup is fetched again for each cell.
                    ExperimentCellGridChannelDeviceName channelAndDeviceName = _channelDeviceNameReader.Get()
                        .Single(
                        item =>
                            item.DeviceId == cell.DeviceId &&
                            item.ResponseId == cell.ChannelId);

                    // Every new cell starts with both IsStarted and IsStopped false. It gets one
                    // graph column per script, built by PopulateGraphColumn in script order.
                    CellGrid newCell = new CellGrid()
                    {
                        ExperimentCellId = cell.ExperimentCellId,
                        ExperimentId = @event.AggregateId,
                        ExperimentName = @event.ExperimentName,
                        CellGroupId = cellGroup.CellGroupId,
                        CellGroupName = cellGroup.CellGroupName,
                        Tag = cell.CellTag,
                        DeviceId = cell.DeviceId,
                        DeviceName = channelAndDeviceName.DeviceName,
                        ChannelId = cell.ChannelId,
                        ChannelName = channelAndDeviceName.ChannelName,
                        Electrode1Weight = cell.Electrode1Weight,
                        Electrode2Weight = cell.Electrode2Weight,
                        IsStarted = false,
                        IsStopped = false,

                        GridGraphColumns = new List<CellGridGraphColumn>(
                            cell.Scripts.Select(PopulateGraphColumn))
                    };

                    grid.CellGrids.Add(newCell);
                }
            }

            // The task from the writer is returned directly instead of awaited, so any write
            // failure surfaces to the caller of this handler.
            return _writer.UpsertAsync(grid);
        }

        /// <summary>
        /// Creates the experiment's running-script record with a count of 0. Upserting means a
        /// replayed ExperimentCreated resets the count rather than duplicating the record.
        /// </summary>
        private async Task HandleAsync(ExperimentCreated @event)
        {
            ExperimentCellRunningScripts experimentCellRunningScripts = new ExperimentCellRunningScripts(@event.AggregateId, 0);
            await _runningScriptsWriter.UpsertAsync(experimentCellRunningScripts).ConfigureAwait(false);
        }

        /// <summary>
        /// Adds the new graph to every column whose id equals the event's AggregateId. The event's
        /// GraphId becomes the graph's own id. Events that arrive during an import, or that belong
        /// to an experiment this saga does not track, are ignored.
        /// </summary>
        private async Task HandleAsync(GraphAdded @event)
        {
            if (IsImporting) return;

            if (IsExperimentUnrelated(@event.ExperimentId)) return;

            ExperimentCellGrid document = GetDocument(@event.ExperimentId);

            // Narrows the work to cells that hold the target column. One column id can appear in
            // several cells, so one event can change several cells.
            IEnumerable<CellGrid> grids = document.CellGrids.Where(cg => cg.GridGraphColumns.Any(c => c.GridGraphColumnId == @event.AggregateId));

            //ExperimentId CellGroupId ComposerId GraphId LayoutSettings
            List<Tuple<Guid, Guid, Guid, Guid, GraphLayoutSettings>> itemsNeededToBeNotified =
                new List<Tuple<Guid, Guid, Guid, Guid, GraphLayoutSettings>>();

            foreach (CellGrid cellGrid in grids)
            {
                foreach (CellGridGraphColumn column in cellGrid.GridGraphColumns.Where(x => x.GridGraphColumnId == @event.AggregateId))
                {
                    // The column takes the event's version number, while the new graph starts at
                    // version 0.
                    column.VersionNumber = @event.VersionNumber;

                    CellGridGraph gridGraph = new CellGridGraph()
                    {
                        GridGraphId = @event.GraphId,
                        GraphName = @event.Name,
                        PositionInList = @event.PositionInList,
                        LayoutSettings = @event.LayoutSettings,

                        VersionNumber = 0
                    };

                    column.GridGraphs.Add(gridGraph);

                    // The key is experiment, cell group, composer, graph and layout settings.
                    Tuple<Guid, Guid, Guid, Guid, GraphLayoutSettings> tuple = new Tuple<Guid, Guid, Guid, Guid, GraphLayoutSettings>(
                        cellGrid.ExperimentId, cellGrid.CellGroupId, column.ComposerId, gridGraph.GridGraphId, gridGraph.LayoutSettings);

                    // Tuple equality compares the items one by one, so cells that share a group
                    // and a composer give one notification rather than one each. For example, 4
                    // cells in 2 groups with a single composer produce 2 messages.
                    // GraphLayoutSettings is compared with its own Equals.
                    if (!itemsNeededToBeNotified.Contains(tuple))
                    {
                        itemsNeededToBeNotified.Add(tuple);
                    }
                }
            }

            // The document is stored before any message is sent. If the upsert throws, no client
            // is told about a graph that was never saved.
            await _writer.UpsertAsync(document).ConfigureAwait(false);

            foreach (Tuple<Guid, Guid, Guid, Guid, GraphLayoutSettings> tuple in itemsNeededToBeNotified)
            {
                // Each message marks the graph as added. Name, position and the settings-dialog
                // flag come from the event, while the layout comes from the tuple that was
                // collected.
                await _notification
                    .NotifyAsync(new ExperimentCellGridGraphAddedOrRemovedMessage
                    {
                        ExperimentId = tuple.Item1,
                        CellGroupId = tuple.Item2,
                        ComposerId = tuple.Item3,
                        GraphId = tuple.Item4,
                        Added = true,
                        GraphAddedInfo = new GraphAddedInfo()
                        {
                            GraphName = @event.Name,
                            PositionInList = @event.PositionInList,
                            LayoutSettings = tuple.Item5,
                            CanOpenSettingsWhenAdded = @event.CanOpenSettingsWhenAdded
                        }
                    }).ConfigureAwait(false);
            }
        }
    }
}
