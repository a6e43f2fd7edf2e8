/*
 * Keeps the saga's local read models in step with field-list, channel and device events, so cell
 * grids can show axis units, names and mappings plus channel and device names. Field-list handlers
 * load the read model whose ResponseId equals the event's AggregateId, change one field, stamp the
 * event's version and upsert it. Channel handlers upsert or delete
 * ExperimentCellGridChannelDeviceName entries keyed by channel id, while device handlers apply to
 * every entry carrying the matching DeviceId. The helpers at the end build graph columns and axes,
 * set versions inside a CellGrid and pick grids by cell id; GetAxis reads the same field-list read
 * model these handlers maintain.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGrids;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellGrids.ReadModels;
using ChannelCreated = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events.ChannelCreated;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellGrids;

public partial class ExperimentCellGridSaga : SagaBase
{
    #region FieldList

    /// <summary>
    /// Both Single calls throw when the field list or the field is not stored yet, so this and the
    /// other field handlers below fail on an event that arrives before its list; the version is
    /// copied from the event so the read model records the last event applied.
    /// </summary>
    private Task HandleAsync(FieldUnitChanged @event)
    {
        var fieldListReadModel = _fieldListReader.Get()
            .Single(item => item.ResponseId == @event.AggregateId);

        var field = fieldListReadModel.Fields.Single(item => item.FieldId == @event.FieldId);
        field.Unit = @event.Unit;

        fieldListReadModel.VersionNumber = @event.VersionNumber;

        return _fieldListWriter.UpsertAsync(fieldListReadModel);
    }

    private Task HandleAsync(FieldRenamed @event)
    {
        var fieldListReadModel = _fieldListReader.Get()
            .Single(item => item.ResponseId == @event.AggregateId);

        var field = fieldListReadModel.Fields.Single(item => item.FieldId == @event.FieldId);
        field.Name = @event.Name;

        fieldListReadModel.VersionNumber = @event.VersionNumber;

        return _fieldListWriter.UpsertAsync(fieldListReadModel);
    }

    private Task HandleAsync(FieldValueTypeChanged @event)
    {
        var fieldListReadModel = _fieldListReader.Get()
            .Single(item => item.ResponseId == @event.AggregateId);

        var field = fieldListReadModel.Fields.Single(item => item.FieldId == @event.FieldId);
        field.FieldType = @event.Type;

        fieldListReadModel.VersionNumber = @event.VersionNumber;

        return _fieldListWriter.UpsertAsync(fieldListReadModel);
    }

    private Task HandleAsync(StringFieldMapperAdded @event)
    {
        var fieldListReadModel = _fieldListReader.Get()
            .Single(item => item.ResponseId == @event.AggregateId);

        var field = fieldListReadModel.Fields.Single(item => item.FieldId == @event.FieldId);
        // Adds a new string-to-integer pair to the field's mapping, while the changed handler
        // below writes through the indexer to set the value for a given string.
        field.StringIntegerMapping.Add(@event.StringValue, @event.IntegerValue);

        fieldListReadModel.VersionNumber = @event.VersionNumber;

        return _fieldListWriter.UpsertAsync(fieldListReadModel);
    }

    private Task HandleAsync(StringFieldMapperChanged @event)
    {
        var fieldListReadModel = _fieldListReader.Get()
            .Single(item => item.ResponseId == @event.AggregateId);

        var field = fieldListReadModel.Fields.Single(item => item.FieldId == @event.FieldId);
        field.StringIntegerMapping[@event.StringValue] = @event.IntegerValue;

        fieldListReadModel.VersionNumber = @event.VersionNumber;

        return _fieldListWriter.UpsertAsync(fieldListReadModel);
    }

    #endregion

    #region Devices

    private Task HandleAsync(ChannelAvailable @event)
    {
        // ChannelAvailable and ChannelCreated build the same entry from their event fields, keyed
        // by the channel's aggregate id, and upsert it, so either event creates the entry or
        // overwrites it.
        return _channelDeviceNameWriter.UpsertAsync(new ExperimentCellGridChannelDeviceName(@event.AggregateId, @event.VersionNumber, @event.ChannelName, @event.DeviceId, @event.DeviceName));
    }

    private async Task HandleAsync(ChannelRenamed @event)
    {
        // SingleOrDefault lets a rename for a channel without an entry pass as a no-op instead of
        // failing; two entries with one id would still throw.
        var channelDeviceName = _channelDeviceNameReader.Get()
            .SingleOrDefault(item => item.ResponseId == @event.AggregateId);

        if (channelDeviceName is null)
            return;

        channelDeviceName.ChannelName = @event.ChannelName;

        await _channelDeviceNameWriter.UpsertAsync(channelDeviceName)
            .ConfigureAwait(false);
    }

    private async Task HandleAsync(DeviceDeleted @event)
    {
        // A deleted device removes every channel entry that names it, one awaited delete at a
        // time; with no matching entries the loop does nothing.
        var channelDeviceNames = _channelDeviceNameReader.Get()
            .Where(item => item.DeviceId == @event.AggregateId);

        foreach (var channelDeviceName in channelDeviceNames)
        {
            await _channelDeviceNameWriter.DeleteAsync(channelDeviceName)
                .ConfigureAwait(false);
        }
    }

    #endregion

    #region Channels

    private async Task HandleAsync(ChannelUnavailable @event)
    {
        // Only channels that have an entry are deleted; an unavailable channel without one is
        // skipped.
        var channelDeviceName = _channelDeviceNameReader.Get()
            .SingleOrDefault(item => item.ResponseId == @event.AggregateId);

        if (channelDeviceName is null)
            return;

        await _channelDeviceNameWriter.DeleteAsync(channelDeviceName)
            .ConfigureAwait(false);
    }

    private Task HandleAsync(ChannelCreated @event)
    {
        return _channelDeviceNameWriter.UpsertAsync(new ExperimentCellGridChannelDeviceName(@event.AggregateId, @event.VersionNumber, @event.ChannelName, @event.DeviceId, @event.DeviceName));
    }

    #endregion

    #region DeviceSettings

    private async Task HandleAsync(DeviceNameChanged @event)
    {
        // A device rename is copied into every channel entry of that device, each upserted
        // separately, because the device name is stored on each channel entry.
        var channelDeviceNames = _channelDeviceNameReader.Get()
            .Where(item => item.DeviceId == @event.AggregateId);

        foreach (var channelDeviceName in channelDeviceNames)
        {
            channelDeviceName.DeviceName = @event.DeviceName;

            await _channelDeviceNameWriter.UpsertAsync(channelDeviceName)
                .ConfigureAwait(false);
        }
    }

    #endregion

    /// <summary>
    /// True only after the import-start flag is set and before the import-finish flag is set.
    /// </summary>
    private bool IsImporting => _importStarted && !_importFinished;

    #region CellGrids

    /// <summary>
    /// Starts every new column at version 0 with no graphs and a fixed name, taking only the
    /// composer, id, position and progress flag from the script.
    /// </summary>
    private CellGridGraphColumn PopulateGraphColumn(Script script)
    {
        return new CellGridGraphColumn
        {
            ComposerId = script.ComposerId,
            ComposerName = script.ComposerName,
            GridGraphColumnId = script.GraphColumnId,
            GridGraphColumnName = "CellGrid GraphColumn",
            PositionInList = script.PositionInList,
            VersionNumber = 0,
            IsProgressPossible = script.IsProgressPossible,
            GridGraphs = new List<CellGridGraph>(),
        };
    }

    /// <summary>
    /// Sets the version on each column with the given id; if none matches, the grid is left
    /// unchanged.
    /// </summary>
    private void UpdateGraphColumnVersionInCellGrid(CellGrid cellGrid, Guid graphColumnId, long versionNumber)
    {
        foreach (var column in cellGrid.GridGraphColumns.Where(x => x.GridGraphColumnId == graphColumnId))
        {
            column.VersionNumber = versionNumber;
        }
    }

    /// <summary>
    /// Searches every column because the graph id alone does not say which column holds the graph;
    /// every match gets the version.
    /// </summary>
    private void UpdateGraphVersionInCellGrid(CellGrid cellGrid, Guid graphId, long versionNumber)
    {
        foreach (var column in cellGrid.GridGraphColumns)
        {
            foreach (var graph in column.GridGraphs.Where(x => x.GridGraphId == graphId))
            {
                graph.VersionNumber = versionNumber;
            }
        }
    }

    /// <summary>
    /// Resolves the field through the field-list read model; Single throws if the list or the field
    /// is missing, so the field must have been stored by the field handlers first.
    /// </summary>
    private CellGridSeriesAxis GetAxis(Guid fieldListId, Guid fieldId, string name)
    {
        var field = _fieldListReader.Get()
            .Single(item => item.ResponseId == fieldListId).Fields
            .Single(item => item.FieldId == fieldId);

        return new CellGridSeriesAxis
        {
            FieldId = fieldId,
            Name = name,
            Unit = field.Unit,
            Mapping = field.StringIntegerMapping,
            FieldType = field.FieldType
        };
    }

    /// <summary>
    /// ToList evaluates the filter once, so the caller iterates a fixed result instead of
    /// re-running Contains against documentIds for each grid.
    /// </summary>
    private IEnumerable<CellGrid> GetCellGrids(ExperimentCellGrid document, ICollection<Guid> documentIds)
    {
        return document.CellGrids
            .Where(item => documentIds.Contains(item.ExperimentCellId))
            .ToList();
    }

    #endregion
}
