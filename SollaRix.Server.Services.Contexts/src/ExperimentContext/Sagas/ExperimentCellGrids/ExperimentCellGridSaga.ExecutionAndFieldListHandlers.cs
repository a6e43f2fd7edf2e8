/*
 * Event handlers of the cell-grid saga that keep three read-model stores in step with execution,
 * experiment, import and field-list events: cell-grid documents (_reader/_writer), running-script
 * positions (_runningScriptsReader/_runningScriptsWriter) and field lists
 * (_fieldListReader/_fieldListWriter). Each handler finds a document by its ResponseId, changes it
 * in memory, then writes it back with UpsertAsync or removes it with DeleteAsync. Cell and
 * composer-column lookups use Single, so a missing or duplicated entry throws. The three
 * execution-state handlers log and skip when the cell-grid document itself is missing. Import
 * events only flip two flags shared with the rest of the class.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGrids;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.SignalR.CellGrid;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellGrids.ReadModels;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentCellGrid.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Events;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellGrids;
#nullable enable

public partial class ExperimentCellGridSaga : SagaBase
{
    /// <summary>
    /// Flattens columns, graphs and series into one list and keeps the entries whose column matches
    /// the event's composer. For example, a matching column with 2 graphs of 3 series each gives 6
    /// entries and so 6 messages. Each message carries the event's field list id, even for series
    /// bound to another field list.
    /// </summary>
    private async Task NotifyMeasurementAddedToCellAsync(ExperimentCellGrid document, MeasurementToCellAdded @event, CellGrid cellGrid)
    {
        // The second SelectMany carries the column and graph along, so each entry holds column,
        // graph and series together for the message below.
        var updateCellGridSeries = cellGrid.GridGraphColumns
            .SelectMany(item => item.GridGraphs, (gridColumn, graph) => new { gridColumn, graph })
            .SelectMany(item => item.graph.GridSeries, (gridColumn, series) => new { gridColumn.gridColumn, gridColumn.graph, series})
            .Where(item => item.gridColumn.ComposerId == @event.ComposerId)
            .ToList();

        foreach (var item in updateCellGridSeries)
        {
            // Only series bound to the event's field list take the new measurement id. Other
            // series in the same column are still notified.
            if (item.series.FieldListId == @event.FieldListId)
            {
                item.series.MeasurementId = @event.MeasurementId;
            }

            await _notification.NotifyAsync(new MeasurementAddedToCellMessage
            {
                GraphId = item.graph.GridGraphId,
                FieldListId = @event.FieldListId,
                SeriesId = item.series.GridSeriesId,
                SeriesName = item.series.GridSeriesName,
                MeasurementId = @event.MeasurementId,
                CellGridId = cellGrid.ExperimentCellId,
                ComposerId = @event.ComposerId,
                ScriptId = @event.ScriptId
            }).ConfigureAwait(false);
        }

        // The document is written once, after all per-series messages have been sent.
        await _writer.UpsertAsync(document).ConfigureAwait(false);

        // With no matching series, one message with empty graph and series ids and an empty name
        // is still sent, so listeners learn of the measurement.
        if (updateCellGridSeries.Count == 0)
        {
            await _notification.NotifyAsync(new MeasurementAddedToCellMessage
            {
                GraphId = Guid.Empty,
                FieldListId = @event.FieldListId,
                SeriesId = Guid.Empty,
                SeriesName = string.Empty,
                MeasurementId = @event.MeasurementId,
                CellGridId = cellGrid.ExperimentCellId,
                ComposerId = @event.ComposerId,
                ScriptId = @event.ScriptId
            }).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Finds the document by execution id, the cell by AggregateId and the column by composer id,
    /// then stores the new percentage. A missing document is logged and nothing is written. A
    /// missing cell or column throws.
    /// </summary>
    private Task HandleAsync(ScriptPercentageChanged @event)
    {
        var document = _reader.Get().SingleOrDefault(cg => cg.ResponseId == @event.ExperimentExecutionId);

        if (document is null)
        {
            Logger.LogError("Could not get experimentCellGrid for Experiment:{ExperimentExecutionId}! ScriptPercentageChanged",@event.ExperimentExecutionId);
            return Task.CompletedTask;
        }

        var scriptColumn = document.CellGrids
            .Single(item => item.ExperimentCellId == @event.AggregateId).GridGraphColumns
            .Single(x => x.ComposerId == @event.ComposerId);

        scriptColumn.Percentage = @event.Percentage;

        return _writer.UpsertAsync(document);
    }
    
    /// <summary>
    /// Recomputes both flags on every event, so a later state outside the started set clears
    /// IsStarted. IsStopped follows the coarse simple state, and IsStarted follows the detailed
    /// cell state.
    /// </summary>
    private Task HandleAsync(StateChangedCellExecution @event)
    {
        var document = _reader.Get().SingleOrDefault(cg => cg.ResponseId == @event.ExperimentExecutionId);

        if (document is null)
        {
            Logger.LogError("Could not get experimentCellGrid for Experiment:{ExperimentExecutionId}! StateChangedCellExecution",@event.ExperimentExecutionId);
            return Task.CompletedTask;
        }

        var cell = document.CellGrids.Single(cg => cg.ExperimentCellId == @event.AggregateId);

        cell.IsStopped = @event.SimpleState == ExperimentExecutionSimpleState.Stopped;
        
        // A starting or running cell counts as started. Every state not listed counts as not started.
        cell.IsStarted = @event.State switch
        {
            CellExecutionStateEnum.StartingWithReset => true,
            CellExecutionStateEnum.StartingWithScript => true,
            CellExecutionStateEnum.ScriptRunning => true,
            _ => false
        };

        return _writer.UpsertAsync(document);
    }

    /// <summary>
    /// Makes two independent updates: the column's script state in the cell-grid document, then the
    /// running-script position. A missing cell-grid document is only logged and does not stop the
    /// second update.
    /// </summary>
    private async Task HandleAsync(StateChangedScriptExecution @event)
    {
        var document = _reader.Get().SingleOrDefault(cg => cg.ResponseId == @event.ExperimentExecutionId);

        if (document is null)
        {
            Logger.LogError("Could not get experimentCellGrid for Experiment:{ExperimentExecutionId}! StateChangedScriptExecution",@event.ExperimentExecutionId);
        }
        else
        {
            var scriptColumn = document.CellGrids.Single(cg => cg.ExperimentCellId == @event.AggregateId)
                .GridGraphColumns.Single(i => i.ComposerId == @event.ComposerId);

            scriptColumn.ScriptState = @event.State.ToScriptState();
                    
            await _writer.UpsertAsync(document).ConfigureAwait(false);   
        }
        
        // When Experiment Executes a Script.. We extract the start position.
        var runningScripts = _runningScriptsReader.Get().SingleOrDefault(item => item.ResponseId == @event.ExperimentExecutionId);
        
        // Without a running-scripts document for this execution there is nowhere to record the
        // position.
        if(runningScripts is null) return;

        // Only Started records a position, keyed by cell id, and it replaces any earlier entry for
        // that cell. For example, Started with PositionInList 2 for cell A sets the entry for A to
        // 2. Every other state returns without writing.
        switch (@event.State)
        {
            case ScriptExecutionStatusEnum.Started:
                runningScripts.ExperimentCellIdRunningScriptIdx[@event.AggregateId] = @event.PositionInList;
                break;
            default:
                return;
        }
        
        await _runningScriptsWriter.UpsertAsync(runningScripts).ConfigureAwait(false);
    }

    /// <summary>
    /// Copies the seven settings one by one and takes the event's version number. Settings not
    /// named here keep their stored values.
    /// </summary>
    private Task HandleAsync(ExperimentCellGridSettingsChanged @event)
    {
        var document = GetDocument(@event.AggregateId);

        document.Settings.ChannelLogIsExpanded = @event.Settings.ChannelLogIsExpanded;
        document.Settings.ChannelLogFilter = @event.Settings.ChannelLogFilter;
        document.Settings.ChannelLogSeverity = @event.Settings.ChannelLogSeverity;
        document.Settings.GraphLayoutIndex = @event.Settings.GraphLayoutIndex;
        document.Settings.ShowGraphLabels = @event.Settings.ShowGraphLabels;
        document.Settings.IsSyncCharts = @event.Settings.IsSyncCharts;
        document.Settings.IsAutoScroll = @event.Settings.IsAutoScroll;

        document.VersionNumber = @event.VersionNumber;
        
        return _writer.UpsertAsync(document);
    }

    private async Task HandleAsync(ExperimentDeleted @event)
    {
        // Single throws when no running-scripts document, or more than one, exists for the
        // experiment.
        var document = _runningScriptsReader.Get().Single(item => item.ResponseId == @event.AggregateId);

        await _runningScriptsWriter.DeleteAsync(document).ConfigureAwait(false);
    }
    
    /// <summary>
    /// Collects the pair of channel id and log measurement id from every column of every cell and
    /// sends one delete command per distinct pair. A missing document is expected when the
    /// experiment never started, so it is logged at information level only.
    /// </summary>
    private async Task HandleAsync(ExecutionDeleted @event)
    {
        var experimentCellGrid = _reader.Get().SingleOrDefault(exp => exp.ResponseId == @event.AggregateId);

        if (experimentCellGrid is null)
        {
            Logger.LogInformation("Experiment Execution Deleted: No ExperimentCellGrid has been found for ExperimentId {ExperimentId} deletion, this may be when the experiment never hasn't been started", @event.AggregateId);
        }
        else
        {
            // Distinct compares anonymous types by value. For example, two columns on channel C
            // that share log id L yield a single delete.
            var measurementLogIdsToDelete = experimentCellGrid.CellGrids.SelectMany(cg => cg.GridGraphColumns, (cellGrid, column) => new { cellGrid.ChannelId, column.LogMeasurementId })
                .Distinct()
                .Select(item => (channelId: item.ChannelId, logId: item.LogMeasurementId))
                .ToList();

            Logger.LogInformation("Experiment Execution Deleted: Now clean up {Count} Measurement Log(s) from Experiment: {AggregateId}", 
                measurementLogIdsToDelete.Count, @event.AggregateId);

            foreach (var item in measurementLogIdsToDelete)
            {
                // Commands run one after another with IgnoreConcurrency set. If one throws, the
                // cell-grid document below is not deleted.
                await _deleteMeasurementLogs.HandleAsync(new DeleteMeasurementLog
                {
                    AggregateId = @event.AggregateId, 
                    ChannelId = item.channelId,
                    LogMeasurementId = item.logId,
                    IgnoreConcurrency = true
                }).ConfigureAwait(false);
            }
        
            await _writer.DeleteAsync(experimentCellGrid).ConfigureAwait(false);  
        }
    }
    
    private Task HandleAsync(ImportStarted @event)
    {
        // After either import handler runs, exactly one of the two flags is true.
        _importStarted = true;
        _importFinished = false;
        return Task.CompletedTask;
    }

    private Task HandleAsync(ImportFinished @event)
    {
        // Mirrors ImportStarted: finishing clears the started flag.
        _importFinished = true;
        _importStarted = false;
        return Task.CompletedTask;
    }
    
    /// <summary>
    /// Builds a new field list whose fields follow the event's order, then writes it under the
    /// aggregate id.
    /// </summary>
    private Task HandleAsync(FieldListCreated @event)
    {
        var fieldList = new ExperimentCellGridFieldList(@event.AggregateId, @event.VersionNumber, @event.Name, @event.FieldListType);

        foreach (var item in @event.Fields
                     .Select(item => new ExperimentCellGridField(item.FieldId, item.Name, item.Unit, item.FieldType)))
        {
            fieldList.Fields.Add(item);
            fieldList.VersionNumber = @event.VersionNumber;
        }

        return _fieldListWriter.UpsertAsync(fieldList);
    }

    private Task HandleAsync(FieldListRenamed @event)
    {
        // Single throws if the field list was never created, and then nothing is written.
        var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        fieldList.Name = @event.Name;
        fieldList.VersionNumber = @event.VersionNumber;
        return _fieldListWriter.UpsertAsync(fieldList);
    }

    private Task HandleAsync(FieldListTypeChanged @event)
    {
        // Same lookup rule as renaming: the list must already exist once.
        var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        fieldList.FieldListType = @event.FieldListType;
        fieldList.VersionNumber = @event.VersionNumber;
        return _fieldListWriter.UpsertAsync(fieldList);
    }

    private Task HandleAsync(FieldListDeleted @event)
    {
        // The stored list is removed as a whole, together with its fields.
        var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        return _fieldListWriter.DeleteAsync(fieldList);
    }

    private Task HandleAsync(FieldCreated @event)
    {
        // The new field is added at the end of the list, and the list takes the event's version.
        var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        fieldList.Fields.Add(new ExperimentCellGridField(@event.FieldId, @event.Name, @event.Unit, @event.FieldType));
        fieldList.VersionNumber = @event.VersionNumber;
        return _fieldListWriter.UpsertAsync(fieldList);
    }

    private Task HandleAsync(FieldDeleted @event)
    {
        var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // Single throws if the field is absent or appears twice, and then the list is not written.
        var field = fieldList.Fields.Single(item => item.FieldId == @event.FieldId);
        fieldList.Fields.Remove(field);
        fieldList.VersionNumber = @event.VersionNumber;
        return _fieldListWriter.UpsertAsync(fieldList);
    }
}
